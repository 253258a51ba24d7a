/*
 * Read-only owner of a session: user, role, host name and session uid.
 */
namespace LanroLia.Common.SignInManagement.Dto;

public class UserSessionContext
{
    /// <summary>
    /// global:: reaches the top-level Common namespace, because inside LanroLia the name Common
    /// would mean LanroLia.Common.
    /// </summary>
    public global::Common.SignInManagement.Dto.UserContext User { get; }
    public string Role { get; }
    public string HostName { get; }
    public string SessionUid { get; }

    public UserSessionContext(global::Common.SignInManagement.Dto.UserContext user, string role, string hostName,
        string sessionUid)
    {
        User = user;
        Role = role;
        HostName = hostName;
        SessionUid = sessionUid;
    }
}
