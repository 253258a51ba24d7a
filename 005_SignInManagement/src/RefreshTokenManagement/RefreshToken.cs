namespace RefreshTokenManagement;

public class RefreshToken
{
    public string Uid { get; set; }
    public string Value { get; set; }
    public string SessionId { get; set; }
    public DateTimeOffset ValidTo { get; set; }
    /// <summary>
    /// Set once the token has been exchanged for a new one.
    /// </summary>
    public bool IsUsed { get; set; }
    public TokenFamily TokenFamily { get; set; }
}
