using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// The changes to make to a pool.
/// </summary>
[DataContract]
public class EditingPoolParams
{
}
