/*
 * Drives the sign-in manager end to end over a SQLite file unique to each test instance: login,
 * token validation, refresh-token rotation and reuse detection, logout, claim-based session
 * removal and the cleaner that purges stale rows. The nested fakes accept any user whose password
 * is pw- plus the name, give every user the Operator role and a group claim, and name the host
 * testhost. CreateManager builds a manager through the factory on the same file each time, and the
 * tests reopen that file with AuthStorageEf to inspect stored sessions and refresh tokens. Dispose
 * releases pooled SQLite connections and deletes the file.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using AccountProvider;
using Authentication;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Core.Common.Authorization;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using SignInManagement;
using SignInManagement.AuthStorage;
using StoredRefreshToken = SignInManagement.AuthStorage.Entities.RefreshToken;
using StoredSession = SignInManagement.AuthStorage.Entities.Session;

namespace BackEnd.Tests.SignIn
{
    public class SignInManagementTests : IDisposable
    {
        /// <summary>
        /// A fresh file name per instance keeps tests from seeing each other's sessions, since
        /// xUnit makes one instance per test.
        /// </summary>
        private readonly string _dbFile = Path.Combine(Path.GetTempPath(), $"signin-{Guid.NewGuid()}.db");
        private string ConnectionString => $"Filename={_dbFile}";

        /// <summary>
        /// Every call makes a new manager on the same database; a second manager signs with a
        /// different key, as the signature test shows, and creating one also runs the start-up
        /// cleaning.
        /// </summary>
        private ISignInManager CreateManager(Dictionary<string, string> settings = null)
        {
            var config = new ConfigurationBuilder().AddInMemoryCollection(settings ?? new()).Build();
            return new SignInManagerFactory(new Authenticator(), new Authorization(), new Host(), ConnectionString, config).Create();
        }

        private static SignInContext Login(ISignInManager manager, string user = "alice", bool autologin = false)
        {
            return manager.Login(new LoginParams { Username = user, Password = "pw-" + user, OriginSystem = "test", Autologin = autologin, });
        }

        private static async Task<TokenValidationResult> ValidateAsync(ISignInManager manager, string token)
        {
            return await new JsonWebTokenHandler().ValidateTokenAsync(token, manager.TokenValidator.TokenValidationParameters);
        }

        private List<StoredRefreshToken> StoredTokens() => new AuthStorageEf(ConnectionString).LoadObjects<StoredRefreshToken>().ToList();

        private List<StoredSession> StoredSessions() => new AuthStorageEf(ConnectionString).LoadObjects<StoredSession>().ToList();

        /// <summary>
        /// Moves every refresh token of one session a minute into the past and writes each row
        /// back, so the session looks expired to renewal and to the cleaner.
        /// </summary>
        private void ExpireRefreshTokens(string sessionId)
        {
            var storage = new AuthStorageEf(ConnectionString);
            foreach (var token in storage.LoadObjects<StoredRefreshToken>().Where(p => p.SessionId == sessionId))
            {
                token.ValidTo = DateTimeOffset.UtcNow.AddMinutes(-1);
                storage.UpdateObject(token);
            }
        }

        [Fact]
        public void LoginStoresSessionAndIssuesTokens()
        {
            var manager = CreateManager();

            var signIn = Login(manager);
            var longSignIn = Login(manager, autologin: true);

            Assert.True(signIn.AuthenticationContext.Successfully);
            // Access tokens live five minutes; refresh tokens live two hours for a normal login
            // and thirty days with autologin, with a minute of slack for the time the test takes.
            var access = new JwtSecurityTokenHandler().ReadJwtToken(signIn.AccessToken.Value);
            Assert.Equal(TimeSpan.FromMinutes(5), access.ValidTo - access.ValidFrom);
            Assert.Equal(new[] { signIn.SessionId, longSignIn.SessionId }.Order(), StoredSessions().Select(p => p.Id).Order());
            Assert.Equal("Operator", StoredSessions().First().User.Role);
            var tokens = StoredTokens();
            Assert.InRange(tokens.Single(p => p.SessionId == signIn.SessionId).ValidTo - DateTimeOffset.UtcNow,
                TimeSpan.FromMinutes(119), TimeSpan.FromMinutes(120));
            Assert.InRange(tokens.Single(p => p.SessionId == longSignIn.SessionId).ValidTo - DateTimeOffset.UtcNow,
                TimeSpan.FromDays(30) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(30));
        }

        [Fact]
        public void LoginWithWrongPasswordGivesNoTokensAndNoSession()
        {
            var manager = CreateManager();

            var signIn = manager.Login(new LoginParams { Username = "alice", Password = "wrong" });

            Assert.False(signIn.AuthenticationContext.Successfully);
            Assert.Null(signIn.AccessToken);
            Assert.Null(signIn.RefreshToken);
            Assert.Empty(StoredSessions());
        }

        [Fact]
        public async Task AccessTokenValidatesAndGivesItsUser()
        {
            var manager = CreateManager();
            var signIn = Login(manager);

            // Validation through the adapter must accept the token with the single parameter set
            // it exposes, and GetUserByToken rebuilds the user, role, host name and session from
            // that token.
            var adapter = new CommonTokenValidatorsAdapter(manager.TokenValidator);
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(signIn.AccessToken.Value, adapter.TokenValidationParameters.Single());
            var user = manager.GetUserByToken(signIn.AccessToken.Value);

            Assert.True(result.IsValid, result.Exception?.Message);
            Assert.Equal(("alice", "Operator", "testhost", signIn.SessionId), (user.User.Name, user.Role, user.HostName, user.SessionUid));
        }

        [Fact]
        public async Task TokenSignedWithAnotherKeyOrExpiredIsRefused()
        {
            var manager = CreateManager();
            var signIn = Login(manager);
            var otherSignIn = Login(CreateManager());
            var parameters = manager.TokenValidator.TokenValidationParameters;
            // A token with the right issuer, audience and key, copying only the sid and
            // unique_name claims, whose lifetime ended five minutes ago, so only its expiry can
            // fail.
            var expired = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                parameters.ValidIssuer, parameters.ValidAudience,
                new JwtSecurityTokenHandler().ReadJwtToken(signIn.AccessToken.Value).Claims.Where(p => p.Type is "sid" or "unique_name"),
                DateTime.UtcNow.AddMinutes(-10), DateTime.UtcNow.AddMinutes(-5),
                new SigningCredentials(parameters.IssuerSigningKey, SecurityAlgorithms.HmacSha256)));

            var otherKey = await ValidateAsync(manager, otherSignIn.AccessToken.Value);
            var expiredResult = await ValidateAsync(manager, expired);

            Assert.IsAssignableFrom<SecurityTokenInvalidSignatureException>(otherKey.Exception);
            Assert.IsType<SecurityTokenInvalidLifetimeException>(expiredResult.Exception);
        }

        [Fact]
        public async Task RenewJwtRotatesTheRefreshToken()
        {
            var manager = CreateManager();
            var signIn = Login(manager);

            // Each renewal gives a new refresh token but keeps the session, so a chain of renewals
            // stays on the first login's session.
            var renewed = manager.RenewJwt(signIn.RefreshToken.Value);
            var again = manager.RenewJwt(renewed.RefreshToken.Value);

            Assert.NotEqual(signIn.RefreshToken.Value, renewed.RefreshToken.Value);
            Assert.True((await ValidateAsync(manager, renewed.AccessToken.Value)).IsValid);
            Assert.Equal(signIn.SessionId, manager.GetUserByToken(again.AccessToken.Value).SessionUid);
        }

        [Fact]
        public async Task RefreshTokenUsedTwiceRevokesItsSession()
        {
            var manager = CreateManager();
            var signIn = Login(manager);
            var renewed = manager.RenewJwt(signIn.RefreshToken.Value);

            // Presenting the already rotated token again counts as reuse: renewal returns null and
            // the whole session is revoked, so its access token, its newer refresh token and all
            // its stored tokens go too.
            Assert.Null(manager.RenewJwt(signIn.RefreshToken.Value));

            Assert.Null(manager.GetUserByToken(signIn.AccessToken.Value));
            Assert.IsType<SecurityTokenReplayDetectedException>((await ValidateAsync(manager, signIn.AccessToken.Value)).Exception);
            Assert.Null(manager.RenewJwt(renewed.RefreshToken.Value));
            Assert.Empty(StoredTokens());
        }

        [Fact]
        public void UnknownOrExpiredRefreshTokenGivesNull()
        {
            var manager = CreateManager();
            var signIn = Login(manager);
            // An unknown value and an expired one are handled alike, with null rather than an
            // exception.
            ExpireRefreshTokens(signIn.SessionId);

            Assert.Null(manager.RenewJwt("unknown"));
            Assert.Null(manager.RenewJwt(signIn.RefreshToken.Value));
        }

        [Fact]
        public async Task LogoutRemovesSessionAndItsRefreshTokens()
        {
            var manager = CreateManager();
            var signIn = Login(manager);
            var other = Login(manager, "bob");

            // Logout is keyed by the access token; afterwards that token fails as a replay, while
            // the other user's session and token remain.
            Assert.True(manager.Logout(signIn.AccessToken.Value));

            Assert.IsType<SecurityTokenReplayDetectedException>((await ValidateAsync(manager, signIn.AccessToken.Value)).Exception);
            Assert.Null(manager.RenewJwt(signIn.RefreshToken.Value));
            Assert.Equal(other.SessionId, Assert.Single(StoredSessions()).Id);
            Assert.Equal(other.SessionId, Assert.Single(StoredTokens()).SessionId);
        }

        [Fact]
        public void RemoveSessionsByClaimRemovesOnlyThoseSessions()
        {
            var manager = CreateManager();
            var alice = Login(manager);
            // The fake authenticator gives each user the claim group = group- plus the name, so
            // the claim removal below matches only this second user's session.
            var bob = Login(manager, "bob");

            ((ISessionTerminator)manager).RemoveSessionsByClaim("group", "group-bob");

            Assert.Null(manager.GetUserByToken(bob.AccessToken.Value));
            Assert.Null(manager.RenewJwt(bob.RefreshToken.Value));
            Assert.Equal(alice.SessionId, Assert.Single(StoredSessions()).Id);
            Assert.Equal(alice.SessionId, Assert.Single(StoredTokens()).SessionId);
        }

        [Fact]
        public void CleanerAtStartRemovesExpiredSessionsAndOrphanTokens()
        {
            var manager = CreateManager();
            // Three sessions: one whose refresh tokens get expired, one whose session row is
            // deleted so its token is orphaned, and one left alive.
            var expired = Login(manager);
            var orphan = Login(manager, "bob");
            var live = Login(manager, "carol");
            ExpireRefreshTokens(expired.SessionId);
            new AuthStorageEf(ConnectionString).RemoveObject<StoredSession>(orphan.SessionId);

            // Creating another manager runs the cleaner at start, which must leave only the live
            // session and its token.
            CreateManager();

            Assert.Equal(live.SessionId, Assert.Single(StoredSessions()).Id);
            Assert.Equal(live.SessionId, Assert.Single(StoredTokens()).SessionId);
        }

        [Fact]
        public void CleaningIntervalIsReadFromConfigurationWithOneDayDefault()
        {
            IConfigurationRoot Config(string minutes) => new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["Auth:CleaningUnusedSessionsIntervalInMinutes"] = minutes }).Build();

            Assert.Equal(TimeSpan.FromMinutes(15), new AuthCleaningConfigProvider(Config("15")).CleanUnusedSessionsInterval);
            // The entry "15" becomes 15 minutes; a null entry falls back to one day.
            Assert.Equal(TimeSpan.FromDays(1), new AuthCleaningConfigProvider(Config(null)).CleanUnusedSessionsInterval);
        }

        [Fact]
        public async Task CleanIfNeedAsyncCleansOnlyPastTheInterval()
        {
            var sessions = new CountingCleaner();
            var tokens = new CountingCleaner();
            // Both cleaners share the counters. The daily one has just cleaned, so
            // CleanIfNeedAsync skips it and the counts stay at 1; with a zero interval the
            // interval has always passed, so each counter reaches 2.
            var daily = new AuthEntitiesCleaner(sessions, tokens, TimeSpan.FromDays(1));
            var always = new AuthEntitiesCleaner(sessions, tokens, TimeSpan.Zero);

            daily.Clean();
            await daily.CleanIfNeedAsync();
            Assert.Equal((1, 1), (sessions.Count, tokens.Count));

            await always.CleanIfNeedAsync();
            Assert.Equal((2, 2), (sessions.Count, tokens.Count));
        }

        [Fact]
        public async Task AutoCleanerCleansInItsLoopUntilDisposed()
        {
            var sessions = new CountingCleaner();
            var cleaner = new AuthEntitiesCleaner(sessions, new CountingCleaner(), TimeSpan.FromMilliseconds(10));

            cleaner.StartAutoCleaner();
            // Polls every 10 ms for up to about five seconds until three cleanings are seen, then
            // checks that disposal stops the loop: no count changes in the following 50 ms.
            for (var i = 0; i < 500 && sessions.Count < 3; i++)
                await Task.Delay(10);
            Assert.True(sessions.Count >= 3);
            await cleaner.DisposeAsync();
            var count = sessions.Count;
            await Task.Delay(50);

            Assert.Equal(count, sessions.Count);
        }

        public void Dispose()
        {
            // Pooled connections keep the SQLite file open, so they are cleared before the file
            // can be deleted.
            SqliteConnection.ClearAllPools();
            File.Delete(_dbFile);
        }

        /// <summary>
        /// Succeeds only when the password is pw- followed by the user name, returning an
        /// id-prefixed user and one group claim; otherwise it returns an unsuccessful context with
        /// an error message.
        /// </summary>
        private class Authenticator : IAuthenticate
        {
            public AuthenticationContext Authenticate(LoginParams loginParams)
            {
                if (loginParams.Password != "pw-" + loginParams.Username)
                    return new AuthenticationContext { ErrorMessage = "Wrong password." };

                return new AuthenticationContext
                {
                    Successfully = true,
                    UserContext = new UserContext { Id = "id-" + loginParams.Username, Name = loginParams.Username },
                    Claims = new ClaimsIdentity(new[] { new Claim("group", "group-" + loginParams.Username) }).Claims.ToArray()
                };
            }
        }

        private class Authorization : IAuthorization
        {
            public string GetUserRole(UserContext user) => "Operator";
        }

        private class Host : IHostDataProvider
        {
            public string GetHostName() => "testhost";
        }

        /// <summary>
        /// Counts Clean calls with Interlocked because the auto cleaner calls it from its own loop
        /// while the test reads Count.
        /// </summary>
        private class CountingCleaner : ICleaner
        {
            public int Count;

            public void Clean() => Interlocked.Increment(ref Count);
        }
    }
}
