/*
 * Pairs an access token with the refresh token issued alongside it; both are fixed at
 * construction.
 */
namespace LanroLia.Common.SignInManagement.Dto;

public class AuthTokens
{
    public AccessToken AccessToken { get; }
    public RefreshToken RefreshToken { get; }

    public AuthTokens(AccessToken accessToken, RefreshToken refreshToken)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
    }
}
