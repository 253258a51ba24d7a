namespace TokenManagement;

public interface ITokenManager
{
    TokenGeneratorParameters Signature { get; }

    TokenLifetimeValidator TokenValidator { get; }

    string CreateToken(TokenClaims claims);

    /// <summary>
    /// Reads the claims of a token without validating it.
    /// </summary>
    TokenClaims ReadTokenClaims(string token);
}
