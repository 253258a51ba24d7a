/*
 * Outcome of a rotation. NotFound carries no tokens, IsUsed and Expired carry the presented token,
 * and Success carries both the presented token and its successor.
 */
namespace RefreshTokenManagement;

public class UseRefreshTokenResult
{
    public RefreshTokenStatus Status { get; }
    public RefreshToken NewRefreshToken { get; }
    public RefreshToken UsedRefreshToken { get; }

    public UseRefreshTokenResult(RefreshTokenStatus status, RefreshToken usedRefreshToken = null,
        RefreshToken newRefreshToken = null)
    {
        Status = status;
        UsedRefreshToken = usedRefreshToken;
        NewRefreshToken = newRefreshToken;
    }
}
