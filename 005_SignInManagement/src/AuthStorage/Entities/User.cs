/*
 * Stored user whose virtual Sessions collection is filled by the context's lazy-loading proxies on
 * first access.
 */
namespace SignInManagement.AuthStorage.Entities;

public class User
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Domain { get; set; }
    public string HostName { get; set; }
    public string Role { get; set; }
    public string OriginSystem { get; set; }
    public virtual ICollection<Session> Sessions { get; set; }
}
