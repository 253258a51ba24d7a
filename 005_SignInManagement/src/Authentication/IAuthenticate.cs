/*
 * Checks login parameters and returns the outcome as an authentication context.
 */
using LanroLia.Common.SignInManagement.Dto;

namespace Authentication;

public interface IAuthenticate
{
    AuthenticationContext Authenticate(LoginParams loginParams);
}
