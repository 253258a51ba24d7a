/*
 * Removes stored sessions that have no refresh token, or that have at least one refresh token
 * whose expiry has passed. It loads all sessions and all refresh tokens, decides in memory which
 * sessions to drop, then removes each by id. Refresh tokens themselves are left for the
 * refresh-token cleaner, which later deletes those whose session is gone.
 */
using Microsoft.IdentityModel.Tokens;
using RefreshTokenManagement;
using SignInManagement.Session;
using LanroLia.Common.Log;

namespace SignInManagement;

using NLog;

internal class SessionsCleaner : ICleaner
{
    private IRefreshTokenRepository _refreshTokenRepository;
    private ISessionsRepository _sessionsRepository;
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    public SessionsCleaner(
        ISessionsRepository sessionsRepository,
        IRefreshTokenRepository refreshTokenRepository
    )
    {
        _sessionsRepository = sessionsRepository;
        _refreshTokenRepository = refreshTokenRepository;
    }

    public void Clean()
    {
        _logger.Info("Clean sessions.");
        var allSessions = _sessionsRepository.GetSessions().ToList();
        var sessions = GetSessionsToRemove(allSessions);
        sessions.ForEach(p =>
        {
            _logger.Debug($"Remove session with id '{p.SessionUid}'");
            _sessionsRepository.RemoveSession(p.SessionUid);
        });

        if (sessions.Count > 0)
        {
            _logger.Debug($"Auto cleaner removed '{sessions.Count}' out of date sessions");
        }

        _logger.Info("Clean sessions completed.");
    }

    private List<UserSession> GetSessionsToRemove(List<UserSession> usersSessions)
    {
        // Tokens are loaded once and scanned in full for every session.
        var tokens = _refreshTokenRepository.GetRefreshTokens().ToList();

        var sessions = new List<UserSession>();

        foreach (var userSession in usersSessions)
        {
            var hasToken = false;

            var tokenIsValid = true;
            foreach (var token in tokens)
            {
                if (userSession.SessionUid == token.SessionId)
                {
                    hasToken = true;
                    // Because of &=, one expired token marks the session even if another of its
                    // tokens is still valid. Example: tokens valid until tomorrow and until
                    // yesterday leave tokenIsValid false, so the session is removed. Both sides
                    // are compared in UTC.
                    tokenIsValid &= token.ValidTo.UtcDateTime > DateTime.Now.ToUniversalTime();
                }
            }

            // A session without any token is removed whatever its age.
            if (!hasToken || !tokenIsValid)
            {
                sessions.Add(userSession);
            }
        }

        return sessions;
    }
}
