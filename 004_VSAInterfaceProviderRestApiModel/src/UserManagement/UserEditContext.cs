using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// The changes to make to a user.
/// </summary>
[DataContract]
public class UserEditContext
{
}
