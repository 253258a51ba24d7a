/*
 * An authenticator's verdict with the user and the claims, where Claims starts as an empty array.
 */
using System.Security.Claims;
using LanroLia.Common.SignInManagement.Dto;

namespace Authentication;

public class AuthenticationContext
{
    public bool Successfully { get; set; }
    public string ErrorMessage { get; set; }
    public UserContext UserContext { get; set; }
    public Claim[] Claims { get; set; } = [];
}
