/*
 * Exposes several sets of token validation parameters at once.
 */
using Microsoft.IdentityModel.Tokens;

namespace LanroLia.Common.SignInManagement;

public interface ITokenValidatorsCollection
{
    TokenValidationParameters[] TokenValidationParameters { get; }
}
