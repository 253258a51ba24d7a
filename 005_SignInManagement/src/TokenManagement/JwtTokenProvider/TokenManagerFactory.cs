/*
 * Builds a new JWT token manager on each call; every one shares the same parameters object.
 */
namespace TokenManagement.JwtTokenProvider;

public class TokenManagerFactory
{
    private readonly TokenGeneratorParameters _parameters;

    public TokenManagerFactory(TokenGeneratorParameters parameters)
    {
        _parameters = parameters;
    }

    public ITokenManager Create()
    {
        return new JwtTokenManager(_parameters);
    }
}
