using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// An NVMe device: its name, transport type and address (an attach call's params, or a controller's trid).
/// </summary>
[DataContract]
public class NvmeDevice
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "trtype")]
    public string TransportType { get; set; }

    [DataMember(Name = "traddr")]
    public string Address { get; set; }
}
