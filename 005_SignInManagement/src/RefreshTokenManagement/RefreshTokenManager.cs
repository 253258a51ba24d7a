/*
 * Relies on a token manager to write the token strings and on a repository to store them. Creating
 * a token starts a fresh family. Using one looks the value up, checks whether it is used and then
 * whether it has expired, marks it used and adds a successor. Revoking deletes a session's tokens.
 * Use and revocation run under one lock held per instance.
 */
using TokenManagement;

namespace RefreshTokenManagement;

/// <summary>
/// Refresh tokens that rotate: using one marks it used and gives a new one in the same family, valid
/// until the same time. A used token presented again gives IsUsed.
/// </summary>
public class RefreshTokenManager : IRefreshTokenManager
{
    private readonly ITokenManager _tokenManager;
    private readonly IRefreshTokenRepository _repository;
    private readonly object _syncObj = new();

    public RefreshTokenManager(ITokenManager tokenManager, IRefreshTokenRepository repository)
    {
        _tokenManager = tokenManager;
        _repository = repository;
    }

    public RefreshToken CreateRefreshToken(TokenClaims claims)
    {
        var family = new TokenFamily { Uid = Guid.NewGuid().ToString() };
        // The token is valid from now for the lifetime in the claims; for example, 60 minutes puts
        // ValidTo one hour ahead.
        return AddRefreshToken(claims, family, DateTimeOffset.UtcNow.AddMinutes(claims.LifeTimeInMinutes));
    }

    public UseRefreshTokenResult TryUseRefreshToken(string value)
    {
        // Lookup, checks and marking must happen as one step, or two concurrent uses of the same
        // value could both pass the IsUsed check.
        lock (_syncObj)
        {
            var token = _repository.GetRefreshTokens(p => p.Value == value).FirstOrDefault();
            if (token is null)
                return new UseRefreshTokenResult(RefreshTokenStatus.NotFound);

            // This is checked before expiry, so a replayed token that has also expired still
            // reports IsUsed.
            if (token.IsUsed)
                return new UseRefreshTokenResult(RefreshTokenStatus.IsUsed, token);

            var now = DateTimeOffset.UtcNow;
            if (token.ValidTo <= now)
                return new UseRefreshTokenResult(RefreshTokenStatus.Expired, token);

            token.IsUsed = true;
            _repository.UpdateRefreshToken(token);

            // Only the session id carries over. The lifetime is the time left: with 30 minutes
            // before ValidTo it is 30, so the successor's JWT expires together with the original.
            var claims = new TokenClaims
            {
                SessionId = token.SessionId,
                LifeTimeInMinutes = (token.ValidTo - now).TotalMinutes
            };
            var newToken = AddRefreshToken(claims, token.TokenFamily, token.ValidTo);

            return new UseRefreshTokenResult(RefreshTokenStatus.Success, token, newToken);
        }
    }

    public void RevokeRefreshTokensForSession(string sessionId)
    {
        lock (_syncObj)
        {
            foreach (var token in _repository.GetRefreshTokens(p => p.SessionId == sessionId).ToList())
            {
                _repository.DeleteRefreshToken(token.Uid);
            }
        }
    }

    private RefreshToken AddRefreshToken(TokenClaims claims, TokenFamily family, DateTimeOffset validTo)
    {
        var token = new RefreshToken
        {
            Uid = Guid.NewGuid().ToString(),
            Value = _tokenManager.CreateToken(claims),
            SessionId = claims.SessionId,
            ValidTo = validTo,
            TokenFamily = family
        };

        return _repository.AddRefreshToken(token);
    }
}
