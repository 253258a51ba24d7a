using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// A namespace of an NVMe-oF subsystem and the block device it exports.
/// </summary>
[DataContract]
public class Namespace
{
    [DataMember(Name = "nsid")]
    public int Nsid { get; set; }

    [DataMember(Name = "bdev_name")]
    public string BDevName { get; set; }

    [DataMember(Name = "uuid")]
    public string Uuid { get; set; }
}
