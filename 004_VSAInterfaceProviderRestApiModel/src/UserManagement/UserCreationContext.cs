using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// A user to create.
/// </summary>
[DataContract]
public class UserCreationContext
{
}
