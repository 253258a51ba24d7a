/*
 * Gathers the TokenValidationParameters of each given validator into one array, in argument order,
 * once at construction; passing no validators gives an empty array.
 */
using Microsoft.IdentityModel.Tokens;

namespace SignInManagement;

public class CommonTokenValidatorsAdapter : LanroLia.Common.SignInManagement.ITokenValidatorsCollection
{
    private LanroLia.Common.SignInManagement.ITokenValidator[] _validators;
    public TokenValidationParameters[] TokenValidationParameters { get; }

    public CommonTokenValidatorsAdapter(params LanroLia.Common.SignInManagement.ITokenValidator[] validators)
    {
        _validators = validators;
        TokenValidationParameters = _validators.Select(p => p.TokenValidationParameters).ToArray();
    }
}
