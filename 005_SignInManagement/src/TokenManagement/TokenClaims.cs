/*
 * Values written into a token and read back from it; the lifetime is in minutes and may be
 * fractional.
 */
namespace TokenManagement;

public class TokenClaims
{
    public string Username { get; set; }
    public string UserHost { get; set; }
    public string UserRole { get; set; }
    public string AuthenticationMethod { get; set; }
    public double LifeTimeInMinutes { get; set; }
    public string SessionId { get; set; }
}
