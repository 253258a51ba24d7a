using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// A storage node (managed appliance), known by its id (serial number).
/// </summary>
[DataContract]
public class StorageNode : ModelObject
{
}
