/*
 * Exposes the parameters used to validate incoming tokens.
 */
using Microsoft.IdentityModel.Tokens;

namespace LanroLia.Common.SignInManagement;

public interface ITokenValidator
{
    TokenValidationParameters TokenValidationParameters { get; }
}
