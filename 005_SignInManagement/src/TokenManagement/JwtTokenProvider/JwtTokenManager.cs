/*
 * CreateToken maps the token claims to JWT claims, leaves out those that are null, and signs a
 * token valid from now for the requested minutes. ReadTokenClaims maps the claims back and
 * rebuilds the lifetime from the token's validity window; it only parses the token and checks no
 * signature. The lifetime validator is exposed for use as validation parameters.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace TokenManagement.JwtTokenProvider;

/// <summary>
/// JWTs signed with the parameters' key and algorithm, carrying the token claims under short names.
/// </summary>
public class JwtTokenManager : ITokenManager
{
    private const string UserHostClaim = "host";
    private const string UserRoleClaim = "role";
    private const string AuthenticationMethodClaim = "auth_method";

    private readonly JwtSecurityTokenHandler _handler = new();

    public TokenGeneratorParameters Signature { get; }

    public TokenLifetimeValidator TokenValidator { get; } = new();

    public JwtTokenManager(TokenGeneratorParameters parameters)
    {
        Signature = parameters;
    }

    public string CreateToken(TokenClaims claims)
    {
        // Jti gets a fresh GUID, so two tokens built from the same claims in the same second still
        // differ.
        var values = new Dictionary<string, string>
        {
            [JwtRegisteredClaimNames.Jti] = Guid.NewGuid().ToString(),
            [JwtRegisteredClaimNames.UniqueName] = claims.Username,
            [UserHostClaim] = claims.UserHost,
            [UserRoleClaim] = claims.UserRole,
            [AuthenticationMethodClaim] = claims.AuthenticationMethod,
            [JwtRegisteredClaimNames.Sid] = claims.SessionId
        };
        // Not-before and expiry both come from one UtcNow, so 15 minutes gives an expiry exactly
        // 15 minutes after not-before.
        var now = DateTime.UtcNow;
        var token = new JwtSecurityToken(
            Signature.Issuer,
            Signature.Audience,
            values.Where(p => p.Value != null).Select(p => new Claim(p.Key, p.Value)),
            now,
            now.AddMinutes(claims.LifeTimeInMinutes),
            new SigningCredentials(Signature.SignInKey, Signature.SecurityAlg)
        );

        return _handler.WriteToken(token);
    }

    public TokenClaims ReadTokenClaims(string token)
    {
        var jwt = _handler.ReadJwtToken(token);
        // Returns the first claim of the given type, or null when the token has none.
        string Value(string type) => jwt.Claims.FirstOrDefault(p => p.Type == type)?.Value;

        return new TokenClaims
        {
            Username = Value(JwtRegisteredClaimNames.UniqueName),
            UserHost = Value(UserHostClaim),
            UserRole = Value(UserRoleClaim),
            AuthenticationMethod = Value(AuthenticationMethodClaim),
            LifeTimeInMinutes = (jwt.ValidTo - jwt.ValidFrom).TotalMinutes,
            SessionId = Value(JwtRegisteredClaimNames.Sid)
        };
    }
}
