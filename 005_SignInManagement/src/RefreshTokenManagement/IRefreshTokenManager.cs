/*
 * Issues, rotates and revokes refresh tokens; rotation reports its outcome as a result object.
 */
using TokenManagement;

namespace RefreshTokenManagement;

public interface IRefreshTokenManager
{
    RefreshToken CreateRefreshToken(TokenClaims claims);

    UseRefreshTokenResult TryUseRefreshToken(string value);

    void RevokeRefreshTokensForSession(string sessionId);
}
