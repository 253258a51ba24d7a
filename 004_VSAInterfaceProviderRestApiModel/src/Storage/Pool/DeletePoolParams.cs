using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// The pool to delete.
/// </summary>
[DataContract]
public class DeletePoolParams
{
}
