/*
 * Stores and reads user sessions in the EF-backed auth storage, mapping between UserSession and
 * the storage session entity. Removing a session by object also removes its user entity once no
 * sessions reference it, while removal by id touches only the session.
 */
using SignInManagement.AuthStorage;
using LanroLia.Common.Data.Model.Mapper;
using System.Collections.Generic;
using System.Linq;
using AuthStorage_Session = SignInManagement.AuthStorage.Entities.Session;
using AuthStorage_User = SignInManagement.AuthStorage.Entities.User;

namespace SignInManagement.Session
{
    public class SessionsRepository : ISessionsRepository
    {
        private AuthStorageEf _authStorage;
        private ComponentsModelMapper _mapper;

        public SessionsRepository(AuthStorageEf authStorage, ComponentsModelMapper mapper)
        {
            _authStorage = authStorage;
            _mapper = mapper;
        }

        public IEnumerable<UserSession> GetSessions()
        {
            var sessions = _authStorage.LoadObjects<AuthStorage_Session>();

            // Every call loads all session entities and maps them in full.
            return _mapper.MapItems<UserSession>(sessions, true);
        }

        public UserSession GetSessionById(string id)
        {
            var session = _authStorage.LoadObject<AuthStorage_Session>(id);

            return _mapper.Map<UserSession>(session);
        }

        public void Add(UserSession item)
        {
            var session = _mapper.Map<AuthStorage_Session>(item);

            _authStorage.SaveObject(session);
        }

        public void RemoveSession(string id)
        {
            _authStorage.RemoveObject<AuthStorage_Session>(id);
        }

        public void RemoveSession(UserSession session)
        {
            _authStorage.RemoveObject<AuthStorage_Session>(session.SessionUid);
            // Runs after the session delete, so the user's remaining sessions no longer include
            // this one.
            TryRemoveUnusedUser(session.User.Id);
        }

        private void TryRemoveUnusedUser(string userId)
        {
            AuthStorage_User? user = _authStorage.LoadObject<AuthStorage_User>(userId);

            // A user that cannot be loaded, or whose Sessions collection is null or empty, is
            // treated as unused and removed.
            if (user?.Sessions?.Any() != true)
            {
                _authStorage.RemoveObject<AuthStorage_User>(userId);
            }
        }
    }
}
