/*
 * Anything identified by a user id; session user contexts are compared by this id.
 */
namespace UserManagement.DTO;

public interface IUserIdentity
{
    string Id { get; }
}
