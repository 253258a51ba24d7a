/*
 * Supplies JWT validation settings bound to the access token manager's key, issuer and audience,
 * and plugs in two callbacks. Lifetime checks go to the token manager's own validator. The replay
 * hook instead asks the sessions manager to validate the token's session id and username. A token
 * with a valid signature that has not expired can therefore still be rejected after logout or
 * cleaning removes its session.
 */
using Microsoft.IdentityModel.Tokens;
using SignInManagement.Session;
using LanroLia.Common.SignInManagement;
using TokenManagement;

namespace SignInManagement;

internal class TokenValidator : ITokenValidator
{
    private SessionsManager _sessionManager;
    private ITokenManager _tokenManager;

    public TokenValidationParameters TokenValidationParameters { get; }

    public TokenValidator(SessionsManager sessionManager, ITokenManager tokenManager)
    {
        _sessionManager = sessionManager;
        _tokenManager = tokenManager;
        TokenValidationParameters = GetTokenValidationParameters(tokenManager);
    }

    public bool ValidateTokenLifeTime(DateTime? notBefore, DateTime? expires, SecurityToken securityToken,
        TokenValidationParameters validationParameters)
    {
        return _tokenManager.TokenValidator.ValidateTokenLifeTime(
            notBefore,
            expires,
            securityToken,
            validationParameters
        );
    }

    public bool ValidateTokenReplay(
        DateTime? expirationTime,
        string securityToken,
        TokenValidationParameters validationParameters
    )
    {
        // The expiration time is ignored here; the raw token is parsed again to get the session id
        // and username.
        var claims = _tokenManager.ReadTokenClaims(securityToken);
        return _sessionManager.ValidateUserSession(claims.SessionId, claims.Username);
    }

    private TokenValidationParameters GetTokenValidationParameters(ITokenManager tokenManager)
    {
        // With a ClockSkew of zero there is no tolerance past expiry, so a 5-minute token is
        // invalid at its stated expiry; this value reaches the lifetime callback through
        // validationParameters.
        return new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = tokenManager.Signature.SignInKey,
            ValidateIssuer = true,
            ValidIssuer = tokenManager.Signature.Issuer,
            ValidateAudience = true,
            ValidAudience = tokenManager.Signature.Audience,
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero,
            RequireExpirationTime = true,
            TokenReplayValidator = ValidateTokenReplay,
            LifetimeValidator = ValidateTokenLifeTime,
            ValidateTokenReplay = true,
            AuthenticationType = "Bearer"
        };
    }
}
