/*
 * Store of user sessions: list them, look one up by id, add one, and remove one by id or by the
 * session object.
 */
using SignInManagement.Session;

namespace SignInManagement;

public interface ISessionsRepository
{
    IEnumerable<UserSession> GetSessions();

    UserSession GetSessionById(string id);

    void Add(UserSession item);

    void RemoveSession(string id);

    void RemoveSession(UserSession session);
}
