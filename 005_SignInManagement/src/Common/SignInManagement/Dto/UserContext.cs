using UserManagement.DTO;

namespace Common.SignInManagement.Dto;

/// <summary>
/// The user of a session: the authenticated user with the role given to it.
/// Equal to any user identity with the same Id.
/// </summary>
public class UserContext : IUserIdentity
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Domain { get; set; }
    public string HostName { get; set; }
    public string Role { get; set; }
    public string OriginSystem { get; set; }

    public UserContext() { }

    public UserContext(LanroLia.Common.SignInManagement.Dto.UserContext user, string role, string domain)
    {
        Id = user.Id;
        Name = user.Name;
        HostName = user.HostName;
        OriginSystem = user.OriginSystem;
        Role = role;
        Domain = domain;
    }

    public override bool Equals(object obj)
    {
        return obj is IUserIdentity identity && identity.Id == Id;
    }

    public override int GetHashCode()
    {
        return Id?.GetHashCode() ?? 0;
    }
}
