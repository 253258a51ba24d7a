using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

/// <summary>
/// A role that gives users access.
/// </summary>
[DataContract]
public class AccessRole
{
}
