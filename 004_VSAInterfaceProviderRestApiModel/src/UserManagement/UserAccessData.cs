using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// A user of a node and its access.
/// </summary>
[DataContract]
public class UserAccessData
{
}
