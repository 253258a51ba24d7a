/*
 * Handles the sign-in lifecycle. Login authenticates the user, resolves a role and creates a
 * Bearer session; it then issues a 5-minute access token and a refresh token tied to the session
 * id, and starts a clean that runs only if it is due. Renewal trades a refresh token through the
 * refresh token manager and issues a new access token for its session; a refresh token that was
 * already used revokes the whole session. Logout and claim-based removal revoke refresh tokens and
 * remove sessions.
 */
using System.Security.Claims;
using Authentication;
using Common.SignInManagement.Dto;
using RefreshTokenManagement;
using SignInManagement.Session;
using LanroLia.Common.Log;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Core.Common.Authorization;
using LanroLia.Utils.Serialization;
using TokenManagement;
using UserManagement.DTO;
using AccountProvider;
using UserContext = Common.SignInManagement.Dto.UserContext;

namespace SignInManagement;

using NLog;

internal class SignInManager : ISignInManager, ISessionTerminator
{
    private readonly IAuthenticate _authenticator;
    private readonly SessionsManager _sessionsManager;
    private readonly ITokenManager _tokenManager;
    private readonly IAuthorization _authorization;
    private readonly IHostDataProvider _hostDataProvider;
    private readonly IRefreshTokenManager _refreshTokenManager;
    private readonly IAuthEntitiesCleaner _authEntitiesCleaner;
    /// <summary>
    /// Checks incoming tokens against this manager's sessions and access token manager; built in
    /// the constructor.
    /// </summary>
    public ITokenValidator TokenValidator { get; }

    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    /// <summary>
    /// Refresh tokens last 120 minutes, or 43,200 minutes (30 days) with autologin; access tokens
    /// last 5 minutes.
    /// </summary>
    private const double ShortRefreshTokenLifetimeMinutes = 120;
    private const double LongRefreshTokenLifetimeMinutes = 60 * 24 * 30;
    private const double AccessTokenLifeTimeMinutes = 5;

    public SignInManager(
        IAuthenticate authenticator,
        SessionsManager sessionsManager,
        ITokenManager tokenManager,
        IAuthorization authorization,
        IHostDataProvider hostDataProvider,
        IRefreshTokenManager refreshTokenManager,
        IAuthEntitiesCleaner authEntitiesCleaner
    )
    {
        _authenticator = authenticator;
        _sessionsManager = sessionsManager;
        _tokenManager = tokenManager;
        _authorization = authorization;
        _hostDataProvider = hostDataProvider;
        _refreshTokenManager = refreshTokenManager;
        _authEntitiesCleaner = authEntitiesCleaner;
        TokenValidator = new TokenValidator(_sessionsManager, tokenManager);
        // The clean runs synchronously, so construction blocks until stale sessions and tokens are
        // removed, and any exception from a cleaner leaves the constructor.
        _authEntitiesCleaner.Clean();
    }

    public SignInContext Login(LanroLia.Common.SignInManagement.Dto.LoginParams loginParams)
    {
        _logger.Info(
            $"User login. [Login: '{loginParams.Username}, Origin: {loginParams.OriginSystem}, Autologin: {loginParams.Autologin}']"
        );

        var authCtx = _authenticator.Authenticate(loginParams);
        // A failed authentication returns a context without tokens, and no session is created.
        if (!authCtx.Successfully)
        {
            _logger.Warn(
                $"User '{loginParams.Username}' failed to login: '{authCtx.ErrorMessage}'."
            );
            return new SignInContext(authCtx);
        }

        // The role lookup sits outside the try, so its exceptions are not turned into a failed
        // SignInContext.
        var userCtx = GetUserContext(authCtx);

        // Only InvalidOperationException and ArgumentException become a failed result; other
        // exceptions propagate. If a token step throws after the session exists, that session
        // stays stored until the session cleaner finds it without a refresh token.
        try
        {
            var session = CreateUserSession(userCtx, authCtx.Claims);

            var accessToken = CreateUserToken(session);

            var refreshToken = CreateRefreshToken(session, loginParams.Autologin);

            _logger.Info(
                $"User '{userCtx?.Name}' login completed. [Login: '{loginParams.Username}, Autologin: {loginParams.Autologin}', SessionClaims: {authCtx.Claims.ToJsonNew()}]"
            );

            // The task is discarded, so login does not wait for the clean and does not observe its
            // exceptions here; the clean itself runs only once the interval has passed.
            _ = _authEntitiesCleaner.CleanIfNeedAsync();

            return new SignInContext(authCtx, accessToken,
                new LanroLia.Common.SignInManagement.Dto.RefreshToken(refreshToken.Value), session.SessionUid);
        }
        catch (InvalidOperationException ex)
        {
            _logger.Warn(
                $"User sessin creation error. [User: '{loginParams.Username}', Name: '{userCtx?.Name}', Error message: '{ex.Message}'.]"
            );
            return new SignInContext(authCtx);
        }
        catch (ArgumentException ex)
        {
            _logger.Warn(
                $"User sessin creation error. [User: '{loginParams.Username}', Name: '{userCtx?.Name}', Error message: '{ex.Message}'.]"
            );
            return new SignInContext(authCtx);
        }
    }

    public bool Logout(string token)
    {
        _logger.Debug("User logout.");

        // The access token is read only for its claims; its session id drives revocation. True is
        // returned whenever RevokeSession does not throw, and an empty session id throws
        // ArgumentException.
        var tokenClaims = _tokenManager.ReadTokenClaims(token);
        _logger.Trace(
            $"User logout. [Username: '{tokenClaims.Username}', Authorization type: '{tokenClaims.AuthenticationMethod}']"
        );

        var sessionId = tokenClaims.SessionId;

        RevokeSession(sessionId);

        return true;
    }

    public AuthTokens RenewJwt(string token)
    {
        _logger.Info("Renew JWT user token.");
        // The string here is a refresh token. The manager reports Success, IsUsed, NotFound or
        // Expired, which is mapped to new tokens or null.
        var refreshResult = _refreshTokenManager.TryUseRefreshToken(token);
        return HandleRefreshTokenResult(refreshResult);
    }

    public UserSessionContext GetUserByToken(string token)
    {
        var tokenClaims = _tokenManager.ReadTokenClaims(token);
        // Any authentication method other than Bearer throws instead of returning null.
        if (!tokenClaims.AuthenticationMethod.Equals("Bearer"))
            throw new NotImplementedException("The current sign in manager is only for 'Bearer' authentication.");

        var session = _sessionsManager.FindUserSession(tokenClaims.SessionId);
        // Returns null when the session is gone or has no user. The role comes from the token
        // claims, not from the session.
        if (session?.User == null)
            return null;

        var role = tokenClaims.UserRole;
        var hostName = _hostDataProvider.GetHostName();

        return new UserSessionContext(session.User, role, hostName, session.SessionUid);
    }

    public void RemoveSessionsByClaim(string claimType, string claimValue)
    {
        // Matching sessions are removed first, then the refresh tokens of each removed session are
        // revoked.
        var sessions = _sessionsManager.RemoveSessionsByClaim(claimType, claimValue);

        foreach (var session in sessions)
        {
            _refreshTokenManager.RevokeRefreshTokensForSession(session.SessionUid);
        }
    }

    private SignInManagement.Session.UserSession CreateUserSession(UserContext user, Claim[] claims)
    {
        _logger.Info($"User session creating. [Name: {user.Name}, Origin: {user.OriginSystem}, Id: {user.Id}]");

        // Sessions are always created with the Bearer method, which GetUserByToken later requires.
        var session = _sessionsManager.CreateNewSession(
            user,
            "Bearer",
            claims
        );

        _logger.Info(
            $"User session created. [Name: {user.Name}, Origin: {user.OriginSystem}, Id: {user.Id}, SessionId: {session.SessionUid}]"
        );
        return session;
    }

    private LanroLia.Common.SignInManagement.AccessToken CreateUserToken(SignInManagement.Session.UserSession session)
    {
        _logger.Info($"Access token creation. [Username: {session.User.Name}, SessionId: {session.SessionUid}]");

        // The claims copy the session's user data and session id, so a later read of the token
        // leads back to the session; the lifetime is fixed at 5 minutes.
        var claims = new TokenClaims
        {
            Username = session.User.Name,
            UserHost = session.User.HostName,
            UserRole = session.User.Role,
            AuthenticationMethod = session.AuthenticationMethod,
            LifeTimeInMinutes = AccessTokenLifeTimeMinutes,
            SessionId = session.SessionUid
        };

        return new LanroLia.Common.SignInManagement.AccessToken(_tokenManager.CreateToken(claims));
    }

    private RefreshTokenManagement.RefreshToken CreateRefreshToken(SignInManagement.Session.UserSession session,
        bool useLongLifetime)
    {
        _logger.Info(
            $"Refresh token creation. [Username: {session.User.Name}, SessionId: {session.SessionUid}, UseLongLifeTime: {useLongLifetime}]"
        );
        // Example: Autologin true gives 43,200 minutes, false gives 120.
        var lifeTimeInMinutes = useLongLifetime ? LongRefreshTokenLifetimeMinutes : ShortRefreshTokenLifetimeMinutes;

        // Refresh token claims carry only the lifetime and the session id; user data is found
        // through the session on renewal.
        var claims = new TokenClaims()
        {
            LifeTimeInMinutes = lifeTimeInMinutes,
            SessionId = session.SessionUid
        };

        return _refreshTokenManager.CreateRefreshToken(claims);
    }

    private UserContext GetUserContext(AuthenticationContext authContext)
    {
        var user = authContext.UserContext;
        var role = _authorization.GetUserRole(user);

        // Combines the authenticated user, the role from the authorization service and the user's
        // domain.
        return new UserContext(user, role, user.Domain);
    }

    private void RevokeSession(string sessionId)
    {
        _logger.Info($"Revoke session with id '{sessionId}'.");

        // A null or empty id throws before anything is revoked.
        if (string.IsNullOrEmpty(sessionId))
            throw new ArgumentException(nameof(sessionId));

        // Refresh tokens are revoked before the session is removed.
        _refreshTokenManager.RevokeRefreshTokensForSession(sessionId);

        _sessionsManager.RemoveSession(sessionId);
    }

    private LanroLia.Common.SignInManagement.AccessToken RenewAccessToken(string sessionId)
    {
        _logger.Info($"Renew access token for session '{sessionId}'.");

        var userSession = _sessionsManager.FindUserSession(sessionId);
        // If the session was removed, for example by a cleaner, after the refresh token was
        // accepted, renewal yields null.
        if (userSession is null)
        {
            _logger.Warn("Failed to renew token. Invalid session.");
            return null;
        }

        var newJwt = CreateUserToken(userSession);

        _logger?.Info(
            $"Renew JWT token for user '{userSession.User.Id}' completed. [SessionId: {sessionId} Username: {userSession.User.Name}, Origin: {userSession.User.OriginSystem}]"
        );
        return newJwt;
    }

    private AuthTokens HandleRefreshTokenResult(UseRefreshTokenResult refreshResult)
    {
        // Unknown statuses throw. NotFound and Expired only log and return null, while IsUsed also
        // revokes the session.
        return refreshResult.Status switch
        {
            RefreshTokenStatus.Success => HandleRefreshTokenSuccessResult(refreshResult),
            RefreshTokenStatus.IsUsed => HandleRefreshTokenIsUsedResult(refreshResult),
            RefreshTokenStatus.NotFound => HandleRefreshTokenNotFoundResult(refreshResult),
            RefreshTokenStatus.Expired => HandleRefreshTokenExpiredResult(refreshResult),
            _ => throw new Exception("Internal error: unsupported refresh token status detected.")
        };
    }

    private AuthTokens HandleRefreshTokenSuccessResult(UseRefreshTokenResult refreshResult)
    {
        _logger.Info(
            $"Handle successfully refresh token result. [RefreshTokenUid: {refreshResult.NewRefreshToken.Uid}, SessionUid: {refreshResult.NewRefreshToken.SessionId}]"
        );
        var accessToken = RenewAccessToken(refreshResult.NewRefreshToken.SessionId);
        // The new refresh token is handed out only when an access token could be issued; otherwise
        // the caller gets null.
        return accessToken is null ? null : new AuthTokens(accessToken,
            new LanroLia.Common.SignInManagement.Dto.RefreshToken(refreshResult.NewRefreshToken.Value));
    }

    private AuthTokens HandleRefreshTokenIsUsedResult(UseRefreshTokenResult refreshResult)
    {
        // UsedRefreshToken may be null, giving a null session id, and RevokeSession then throws
        // ArgumentException out of RenewJwt.
        var sessionId = refreshResult.UsedRefreshToken?.SessionId;
        _logger.Error($"Refresh token has already been used. [SessionId: {sessionId}]");
        RevokeSession(sessionId);
        return null;
    }

    private AuthTokens HandleRefreshTokenNotFoundResult(UseRefreshTokenResult refreshResult)
    {
        _logger.Error($"Refresh token not found.");
        return null;
    }

    private AuthTokens HandleRefreshTokenExpiredResult(UseRefreshTokenResult refreshResult)
    {
        _logger.Error($"Refresh token is expired.");
        return null;
    }
}
