using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// The configuration SPDK starts from: a subsystem and the calls that attach this machine's NVMe devices.
/// </summary>
[DataContract]
public class SpdkInitialConfig
{
    [DataMember(Name = "subsystem")]
    public string Subsystem { get; set; }

    [DataMember(Name = "config")]
    public SpdkConfigEntry[] Config { get; set; }
}
