/*
 * Holds one signed-in session's read-only data: its id, user, authentication method, claims and
 * the UTC moment it was constructed.
 */
using System;
using LanroLia.DTO;
using Common.SignInManagement.Dto;
using System.Security.Claims;

namespace SignInManagement.Session
{
    public class UserSession
    {
        public readonly string SessionUid;
        public readonly UserContext User;
        public readonly string AuthenticationMethod;
        public readonly DateTimeOffset ValidFrom;
        public readonly Claim[] Claims;

        public UserSession(string sessionUid, UserContext user, string authenticationMethod, Claim[]? claims)
        {
            SessionUid = sessionUid;
            User = user;
            // Set at construction time, whichever constructor is used.
            ValidFrom = DateTimeOffset.UtcNow;
            AuthenticationMethod = authenticationMethod;
            Claims = claims;
        }

        /// <summary>
        /// Generates a fresh GUID string for the session id, in the default 36-character hyphenated
        /// format.
        /// </summary>
        public UserSession(UserContext user, string authenticationMethod, Claim[] claims)
            : this(Guid.NewGuid().ToString(), user, authenticationMethod, claims) { }

        /// <summary>
        /// Claims stay null here, which RemoveSessionsByClaim tolerates by treating such sessions
        /// as non-matching.
        /// </summary>
        public UserSession(UserContext user, string authenticationMethod)
            : this(user, authenticationMethod, default) { }
    }
}
