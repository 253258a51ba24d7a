/*
 * Holds the IPv4 settings that NetworkAdapter reads its DHCP flag and IP address from. The strings
 * start empty and the DNS servers start as an empty array, so a new instance has no null members.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

[Serializable]
[DataContract]
public class NetworkAdapterIPv4Properties : ModelObject
{
    [DataMember(Name = "isDhcpEnabled")]
    public bool IsDhcpEnabled { get; set; }

    [DataMember(Name = "ipAddress")]
    public string IpAddress { get; set; } = String.Empty;

    [DataMember(Name = "subnetMask")]
    public string SubnetMask { get; set; }= String.Empty;

    [DataMember(Name = "gateway")]
    public string Gateway { get; set; } = String.Empty;

    [DataMember(Name = "dnsServers")]
    public string[] DnsServers { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Json.NET uses this parameterless constructor, then fills members by their DataMember names.
    /// </summary>
    [JsonConstructor]
    public NetworkAdapterIPv4Properties()
    {
    }
}
