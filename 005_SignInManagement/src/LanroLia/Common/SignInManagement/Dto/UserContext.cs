namespace LanroLia.Common.SignInManagement.Dto;

/// <summary>
/// The user an authenticator vouches for.
/// </summary>
public class UserContext
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Domain { get; set; }
    public string HostName { get; set; }
    public string OriginSystem { get; set; }
}
