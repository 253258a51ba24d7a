using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

/// <summary>
/// The changes to make to a user's access.
/// </summary>
[DataContract]
public class UserAccessEditContext
{
}
