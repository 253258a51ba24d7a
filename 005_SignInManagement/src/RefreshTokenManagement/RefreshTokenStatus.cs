/*
 * Possible outcomes of presenting a refresh token for rotation.
 */
namespace RefreshTokenManagement;

public enum RefreshTokenStatus
{
    Success,
    IsUsed,
    NotFound,
    Expired
}
