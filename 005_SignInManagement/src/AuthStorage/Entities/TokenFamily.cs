/*
 * Stored family of refresh tokens, keyed by Uid, whose tokens load lazily.
 */
using System.ComponentModel.DataAnnotations;

namespace SignInManagement.AuthStorage.Entities;

public class TokenFamily
{
    [Key]
    public string Uid { get; set; }
    public virtual ICollection<RefreshToken> RefreshTokens { get; set; }
}
