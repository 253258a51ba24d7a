namespace RefreshTokenManagement;

/// <summary>
/// The refresh tokens issued one from another, starting with the one given at login.
/// </summary>
public class TokenFamily
{
    public string Uid { get; set; }
}
