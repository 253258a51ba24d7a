namespace SignInManagement.AuthStorage.Entities;

public class Session
{
    public string Id { get; set; }
    public string UserId { get; set; }
    public virtual User User { get; set; }
    public string AuthenticationMethod { get; set; }
    /// <summary>
    /// The session's claims as JSON (type and value pairs).
    /// </summary>
    public string Claims { get; set; }
}
