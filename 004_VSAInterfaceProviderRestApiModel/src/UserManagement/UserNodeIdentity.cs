using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// A user of a node, to remove.
/// </summary>
[DataContract]
public class UserNodeIdentity
{
}
