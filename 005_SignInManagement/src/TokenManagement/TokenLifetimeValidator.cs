using Microsoft.IdentityModel.Tokens;

namespace TokenManagement;

public class TokenLifetimeValidator
{
    /// <summary>
    /// A token lives from its not-before time (when it has one) until it expires; one without an expiry is refused.
    /// </summary>
    public bool ValidateTokenLifeTime(DateTime? notBefore, DateTime? expires, SecurityToken securityToken,
        TokenValidationParameters validationParameters)
    {
        var now = DateTime.UtcNow;
        return expires.HasValue && now < expires.Value.ToUniversalTime()
            && (!notBefore.HasValue || notBefore.Value.ToUniversalTime() <= now);
    }
}
