using System.ComponentModel.DataAnnotations;

namespace SignInManagement.AuthStorage.Entities;

public class RefreshToken
{
    [Key]
    public string Uid { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// Not a foreign key: a token may outlive its session until the cleaner removes it.
    /// </summary>
    public string SessionId { get; set; }
    public DateTimeOffset ValidTo { get; set; }
    public bool IsUsed { get; set; }
    public string TokenFamilyUid { get; set; }
    public virtual TokenFamily TokenFamily { get; set; }
}
