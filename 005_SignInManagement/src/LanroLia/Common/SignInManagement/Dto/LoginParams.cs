/*
 * Credentials and origin system that a client sends to log in.
 */
namespace LanroLia.Common.SignInManagement.Dto;

public class LoginParams
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string OriginSystem { get; set; }
    public bool Autologin { get; set; }
}
