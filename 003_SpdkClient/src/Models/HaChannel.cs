using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// A channel of a high availability node: its id, IP address and socket.
/// </summary>
[DataContract]
public class HaChannel
{
    [DataMember(Name = "channel_id")]
    public int ChannelId { get; set; }

    [DataMember(Name = "ip_address")]
    public string IpAddress { get; set; }

    [DataMember(Name = "socket")]
    public int Socket { get; set; }
}
