/*
 * Login, logout, token renewal and user lookup by token, plus the validator for incoming tokens.
 */
using LanroLia.Common.SignInManagement.Dto;

namespace LanroLia.Common.SignInManagement;

public interface ISignInManager
{
    ITokenValidator TokenValidator { get; }

    SignInContext Login(LoginParams loginParams);

    bool Logout(string token);

    AuthTokens RenewJwt(string token);

    UserSessionContext GetUserByToken(string token);
}
