/*
 * Deletes refresh tokens whose session id matches no stored session, then removes the token family
 * of each deleted token, one call per family. AuthEntitiesCleaner runs it after the session
 * cleaner, so tokens of sessions removed there are caught in the same pass.
 */
using NLog;
using RefreshTokenManagement;
using SignInManagement.Session;
using LanroLia.Common.Log;

namespace SignInManagement;

public class RefreshTokensCleaner : ICleaner
{
    private readonly IRefreshTokenRepository _refreshTokenRepository;
    private readonly ISessionsRepository _sessionsRepository;
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    public RefreshTokensCleaner(
        IRefreshTokenRepository refreshTokenRepository,
        ISessionsRepository sessionsRepository
    )
    {
        _refreshTokenRepository = refreshTokenRepository;
        _sessionsRepository = sessionsRepository;
    }

    public void Clean()
    {
        _logger.Info("Clean refresh tokens.");

        var allSessions = _sessionsRepository.GetSessions();
        // ToList fixes the set of orphaned tokens before any deletion. Each token is compared
        // against every session, so 100 tokens and 50 sessions cost up to 5,000 comparisons.
        var refreshTokensWithoutSesions = _refreshTokenRepository.GetRefreshTokens(
            token => allSessions.All(p => p.SessionUid != token.SessionId)
        ).ToList();

        foreach (var token in refreshTokensWithoutSesions)
        {
            _logger.Debug(
                $"Remove refresh token. [TokenUid: {token.Uid}, SessionUid: {token.SessionId}, ValidTo: {token.ValidTo}]"
            );
            _refreshTokenRepository.DeleteRefreshToken(token.Uid);
        }

        // Grouping by family id removes duplicates: three orphaned tokens in one family lead to a
        // single RemoveTokenFamily call.
        var familyIds = refreshTokensWithoutSesions.GroupBy(p => p.TokenFamily.Uid).Select(p => p.Key);

        foreach (var familyId in familyIds)
        {
            // A failure removing one family is swallowed, so the remaining families are still
            // processed.
            try
            {
                _logger.Debug($"Remove token family with ID '{familyId}'");
                _refreshTokenRepository.RemoveTokenFamily(familyId);
            }
            catch (Exception)
            {
            }
        }

        _logger.Info("Cleaning refresh tokens completed.");
    }
}
