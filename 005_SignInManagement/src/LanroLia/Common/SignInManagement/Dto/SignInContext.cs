using Authentication;

namespace LanroLia.Common.SignInManagement.Dto;

/// <summary>
/// The outcome of a login: the authentication context, and the tokens and session id when it succeeded.
/// </summary>
public class SignInContext
{
    public AuthenticationContext AuthenticationContext { get; }
    public AccessToken AccessToken { get; }
    public RefreshToken RefreshToken { get; }
    public string SessionId { get; }

    public SignInContext(AuthenticationContext authenticationContext)
    {
        AuthenticationContext = authenticationContext;
    }

    public SignInContext(AuthenticationContext authenticationContext, AccessToken accessToken,
        RefreshToken refreshToken, string sessionId)
        : this(authenticationContext)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        SessionId = sessionId;
    }
}
