/*
 * Builds one shared set of auth services and hands out SignInManager instances over it. The
 * constructor wires an EF-based auth store, an AutoMapper setup, and session and refresh token
 * repositories over that store. It also creates separate access and refresh token managers, each
 * signed with its own freshly generated random HS256 key, and a cleaner using the configured
 * interval. Each Create call returns a new manager over these same services, and each of those
 * constructions runs a full clean. The keys exist only in this instance, so tokens signed before
 * the process restarts fail signature validation afterwards.
 */
using System.Security.Cryptography;
using Authentication;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using RefreshTokenManagement;
using SignInManagement.AuthStorage;
using SignInManagement.RefreshToken;
using SignInManagement.Session;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.SignInManagement;
using LanroLia.Core.Common.Authorization;
using TokenManagement;
using TokenManagement.JwtTokenProvider;
using AccountProvider;

namespace SignInManagement;

using ISignInManager = LanroLia.Common.SignInManagement.ISignInManager;

public class SignInManagerFactory
{
    private IAuthenticate _authenticator;
    private SessionsManager _sessionsManager;
    private ITokenManager _accessTokenManager;
    private IRefreshTokenManager _refreshTokenManager;
    private IAuthorization _authorizator;
    private IHostDataProvider _hostDataProvider;
    private AuthEntitiesCleaner _authEntitiesCleaner;

    public SignInManagerFactory(
        IAuthenticate authenticator,
        IAuthorization authorizator,
        IHostDataProvider hostDataProvider,
        IConfigurationRoot config
    )
        : this(
            authenticator,
            authorizator,
            hostDataProvider,
            string.Empty,
            config
        ) { }

    public SignInManagerFactory(
        IAuthenticate authenticator,
        IAuthorization authorizator,
        IHostDataProvider hostDataProvider,
        string authDbConnectionString,
        IConfigurationRoot config
    )
    {
        _authenticator = authenticator;
        var authStorage = new AuthStorageEf(authDbConnectionString);
        // AllowNullCollections keeps null source collections null in mapped objects instead of
        // replacing them with empty ones.
        var autoMapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration(cfg =>
        {
            cfg.AddProfile(new AuthMapperProfile());
            cfg.AllowNullCollections = true;
        }));
        var sessionRepository = new SessionsRepository(authStorage, autoMapper);
        _sessionsManager = new SessionsManager(sessionRepository);
        _authorizator = authorizator;
        _hostDataProvider = hostDataProvider;

        // The access token manager has no repository; refresh tokens get their own manager and
        // their own key.
        _accessTokenManager = CreateAccessTokenManager();

        var refreshTokenRepository = new RefreshTokenRepository(authStorage, autoMapper);
        _refreshTokenManager = CreateRefreshTokenManager(refreshTokenRepository);
        _authEntitiesCleaner = CreateAuthEntitiesCleaner(
            sessionRepository,
            refreshTokenRepository,
            config
        );
    }

    /// <summary>
    /// Each call builds a new SignInManager over the shared services. This factory never starts the
    /// cleaner's background loop, so cleaning happens when a manager is constructed and on logins.
    /// </summary>
    public ISignInManager Create()
    {
        var signInManager = new SignInManager(
            _authenticator,
            _sessionsManager,
            _accessTokenManager,
            _authorizator,
            _hostDataProvider,
            _refreshTokenManager,
            _authEntitiesCleaner
        );

        return signInManager;
    }

    private ITokenManager CreateAccessTokenManager()
    {
        // 32 random bytes make a 256-bit key, the size HS256 uses.
        var key = GenerateSecretKey(saltLenght: 32);
        var tokenParams = CreateTokenParameters(key);
        return new TokenManagerFactory(tokenParams).Create();
    }

    private IRefreshTokenManager CreateRefreshTokenManager(
        RefreshTokenRepository refreshTokenRepository
    )
    {
        var key = GenerateSecretKey(saltLenght: 32);
        var tokenParams = CreateTokenParameters(key);
        var tokenManager = new TokenManagerFactory(tokenParams).Create();

        return new RefreshTokenManager(tokenManager, refreshTokenRepository);
    }

    /// <summary>
    /// GetNonZeroBytes fills every byte with a value from 1 to 255, so the key never contains a
    /// zero byte.
    /// </summary>
    private byte[] GenerateSecretKey(int saltLenght)
    {
        var salt = new byte[saltLenght];

        RandomNumberGenerator.Create().GetNonZeroBytes(salt);

        return salt;
    }

    private AuthEntitiesCleaner CreateAuthEntitiesCleaner(
        ISessionsRepository sessionsRepository,
        IRefreshTokenRepository refreshTokenRepository,
        IConfigurationRoot config
    )
    {
        // Both cleaners work on the same repositories that back the live session and refresh token
        // managers, so their deletions take effect for current users at once.
        var sessionsCleaner = new SessionsCleaner(sessionsRepository, refreshTokenRepository);
        var tokenCleaner = new RefreshTokensCleaner(refreshTokenRepository, sessionsRepository);

        var cleanerConfig = new AuthCleaningConfigProvider(config);
        var cleanInterval = cleanerConfig.CleanUnusedSessionsInterval;

        var cleaner = new AuthEntitiesCleaner(sessionsCleaner, tokenCleaner, cleanInterval);

        return cleaner;
    }

    /// <summary>
    /// Issuer and audience are fixed strings; TokenValidator copies them from the token manager's
    /// signature, so issued and expected values match.
    /// </summary>
    private static TokenGeneratorParameters CreateTokenParameters(byte[] secretKey)
    {
        var key = new SymmetricSecurityKey(secretKey);

        return new TokenGeneratorParameters
        {
            Audience = "audience",
            Issuer = "issuer",
            SecurityAlg = "HS256",
            SignInKey = key
        };
    }
}
