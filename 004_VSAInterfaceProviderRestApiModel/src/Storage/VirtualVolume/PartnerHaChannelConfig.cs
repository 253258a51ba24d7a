/*
 * Describes one HA channel to a partner: the channel and transport types, IP, port, adapter name,
 * mask, MTU and node id. All members are get-only and contract-required, and only the constructor
 * fills them.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class PartnerHaChannelConfig
{
    /// <summary>
    /// Assigns each argument unchanged and checks none of them, so a null string is stored as null.
    /// </summary>
    public PartnerHaChannelConfig(
        HaChannelType type,
        TransportType transportType,
        string ip,
        int port, 
        string adapterName,
        string mask,
        int mtu,
        string nodeId)
    {
        Type = type;
        TransportType = transportType;
        Ip = ip;
        Port = port;
        AdapterName = adapterName;
        Mask = mask;
        Mtu = mtu;
        NodeId = nodeId;
    }

    /// <summary>
    /// The property Type is serialized as channelType.
    /// </summary>
    [DataMember(Name = "channelType", IsRequired = true)]
    public HaChannelType Type { get; }

    [DataMember(Name = "transportType", IsRequired = true)]
    public TransportType TransportType { get; }

    [DataMember(Name = "ip", IsRequired = true)]
    public string Ip { get; }

    [DataMember(Name = "port", IsRequired = true)]
    public int Port { get; }

    [DataMember(Name = "adapterName", IsRequired = true)]
    public string AdapterName { get; }

    [DataMember(Name = "mask", IsRequired = true)]
    public string Mask { get; }

    [DataMember(Name = "mtu", IsRequired = true)]
    public int Mtu { get; }

    [DataMember(Name = "nodeId", IsRequired = true)]
    public string NodeId { get; }
}
