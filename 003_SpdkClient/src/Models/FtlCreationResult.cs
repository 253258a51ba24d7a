using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// The name and uuid of a created FTL block device.
/// </summary>
[DataContract]
public class FtlCreationResult
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "uuid")]
    public string Uuid { get; set; }
}
