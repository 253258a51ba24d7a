/*
 * Refresh token store: read all tokens or a filtered set, add one and get the stored token back,
 * update one, delete one by uid, and drop a family.
 */
namespace RefreshTokenManagement;

public interface IRefreshTokenRepository
{
    IEnumerable<RefreshToken> GetRefreshTokens();

    IEnumerable<RefreshToken> GetRefreshTokens(Func<RefreshToken, bool> filter);

    RefreshToken AddRefreshToken(RefreshToken refreshToken);

    void UpdateRefreshToken(RefreshToken refreshToken);

    void DeleteRefreshToken(string uid);

    void RemoveTokenFamily(string tokenFamilyId);
}
