using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// A high availability block device: its leader election and the local node's view of the device.
/// </summary>
[DataContract]
public class HaBDev
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "leader_election")]
    public LeaderElection LeaderElection { get; set; }

    [DataMember(Name = "local_node")]
    public HaNodeDevice LocalNode { get; set; }
}
