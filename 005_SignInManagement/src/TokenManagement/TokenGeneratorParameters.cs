/*
 * Issuer, audience, key and algorithm name used to sign new tokens.
 */
using Microsoft.IdentityModel.Tokens;

namespace TokenManagement;

public class TokenGeneratorParameters
{
    public string Audience { get; set; }
    public string Issuer { get; set; }
    public string SecurityAlg { get; set; }
    public SecurityKey SignInKey { get; set; }
}
