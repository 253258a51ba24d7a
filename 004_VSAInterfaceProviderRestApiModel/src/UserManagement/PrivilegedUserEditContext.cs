using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// The changes to make to a privileged user.
/// </summary>
[DataContract]
public class PrivilegedUserEditContext
{
}
