using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// One call of a configuration: the method and the NVMe device it attaches.
/// </summary>
[DataContract]
public class SpdkConfigEntry
{
    [DataMember(Name = "method")]
    public string Method { get; set; }

    [DataMember(Name = "params")]
    public NvmeDevice Params { get; set; }
}
