/*
 * Persists refresh tokens and their token families in the EF-backed auth storage, using the shared
 * mapper to convert between the RefreshTokenManagement models and the storage entities. Reads load
 * every stored token and map the whole set, and any filtering happens in memory afterwards.
 * Deleting a token also drops its family once that family holds no tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RefreshTokenManagement;
using SignInManagement.AuthStorage;
using LanroLia.Common.Data.Model.Mapper;

namespace SignInManagement.RefreshToken
{
    public class RefreshTokenRepository : IRefreshTokenRepository
    {
        private AuthStorageEf _authStorage;
        private ComponentsModelMapper _mapper;

        public RefreshTokenRepository(AuthStorageEf authStorage, ComponentsModelMapper mapper) 
        {
            _authStorage = authStorage;
            _mapper = mapper;
        }

        /// <summary>
        /// Loads all token entities and maps them to domain tokens; the filter overload builds on
        /// this, so every query pays for a full load.
        /// </summary>
        public IEnumerable<RefreshTokenManagement.RefreshToken> GetRefreshTokens()
        {
            var tokens = _authStorage.LoadObjects<AuthStorage.Entities.RefreshToken>();

            return _mapper.MapItems<RefreshTokenManagement.RefreshToken>(tokens, true);
        }

        public IEnumerable<RefreshTokenManagement.RefreshToken> GetRefreshTokens(Func<RefreshTokenManagement.RefreshToken, bool> filter)
        {
            return GetRefreshTokens().Where(filter);
        }

        public RefreshTokenManagement.RefreshToken AddRefreshToken(RefreshTokenManagement.RefreshToken refreshToken)
        {
            var tokenDbObject = _mapper.Map<AuthStorage.Entities.RefreshToken>(refreshToken);

            _authStorage.SaveObject(tokenDbObject);

            // Returns the caller's own object, not a re-mapped copy of the saved entity.
            return refreshToken;
        }

        public void UpdateRefreshToken(RefreshTokenManagement.RefreshToken refreshToken)
        {
            var tokenDbObject = _mapper.Map<AuthStorage.Entities.RefreshToken>(refreshToken);

            _authStorage.UpdateObject(tokenDbObject);
        }

        public void DeleteRefreshToken(string uid)
        {
            // The entity is read before removal so its family uid is still known after the token
            // row is deleted.
            var tokenDbObject = _authStorage.LoadObject<AuthStorage.Entities.RefreshToken>(uid);
            _authStorage.RemoveObject<AuthStorage.Entities.RefreshToken>(uid);

            // A missing token or a family without a uid raises here, after the removal call has
            // already run; otherwise the family cleanup follows.
            if ((tokenDbObject == null) || (tokenDbObject.TokenFamily.Uid == null))
            {
                throw new Exception("Refresh token removing error. Token not found. [Uid: " + uid + "]");
            }

            TryRemoveUnusedTokenFamily(tokenDbObject.TokenFamily.Uid);
        }

        public void UpdateTokenFamily(TokenFamily tokenFamily)
        {
            var family = _mapper.Map<AuthStorage.Entities.TokenFamily>(tokenFamily);

            _authStorage.UpdateObject(family);
        }

        public void RemoveTokenFamily(string tokenFamilyId)
        {
            _authStorage.RemoveObject<AuthStorage.Entities.TokenFamily>(tokenFamilyId);
        }

        private void TryRemoveUnusedTokenFamily(string tokenFamilyId)
        {
            var tokenFamily = _authStorage.LoadObject<AuthStorage.Entities.TokenFamily>(tokenFamilyId);

            // A family that cannot be loaded, or whose token list is null or empty, counts as
            // unused and is removed.
            if (tokenFamily?.RefreshTokens?.Any() != true)
            {
                _authStorage.RemoveObject<AuthStorage.Entities.TokenFamily>(tokenFamilyId);
            }
        }
    }
}
