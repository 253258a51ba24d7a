using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// A privileged user to create.
/// </summary>
[DataContract]
public class PrivilegedUserCreationContext
{
}
