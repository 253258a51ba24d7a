using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// A physical disk of a node, known by its id.
/// </summary>
[DataContract]
public class PhysicalDisk : ModelObject
{
    public PhysicalDisk(string id)
        : base(id)
    {
    }
}
