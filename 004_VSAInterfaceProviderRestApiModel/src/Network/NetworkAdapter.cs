/*
 * Models a network adapter as a data contract that takes its identifier from ModelObject. Each
 * property maps to a JSON member whose name can differ from the C# name, such as bandwidth for
 * Speed and nodeId for HostId. IsDhcpEnabled and IpAddress store nothing themselves and read
 * through the nested IPv4Properties object. Json.NET builds instances through the private
 * constructor, which passes the incoming id to the base class.
 */
using LanroLia.Common.Data.Model;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// A model class for network adapters.
/// </summary>
[ElementKey]
[DataContract]
public class NetworkAdapter : ModelObject
{
    /// <summary>
    /// The name of the network adapter.
    /// </summary>
    [VisibleMember("IDS_NETWORK_ADAPTER_NAME")]
    [DataMember(Name = "name")]
    public string NetworkName { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so it is null until set, unlike NetworkName.
    /// </summary>
    [VisibleMember("IDS_NETWORK_ADAPTER_DESCRIPTION")]
    [DataMember(Name = "description")]
    public string NetworkDescription { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_STATUS")]
    [DataMember(Name = "status")]
    public NetworkAdapterStatus Status { get; set; }

    [DataMember(Name = "hostname")]
    public string HostName { get; set; } = String.Empty;

    [DataMember(Name = "cableState")]
    public NetworkCableState CableState { get; set; }

    /// <summary>
    /// The JSON member is nodeId, not hostId.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string HostId { get; set; } = String.Empty;

    [DataMember(Name = "autoconnect")]
    public bool AutoConnect { get; set; } = false;

    [VisibleMember("IDS_NETWORK_ADAPTER_MAC")]
    [DataMember(Name = "macAddress")]
    public string MacAddress { get; set; } = String.Empty;

    /// <summary>
    /// Nullable, so a missing mtu stays null instead of reading 0; Speed below works the same way.
    /// </summary>
    [DataMember(Name = "mtu")]
    public int? Mtu { get; set; }

    [DataMember(Name = "port")]
    public string Port { get; set; } = String.Empty;

    [DataMember(Name = "duplexMode")]
    public string DuplexMode { get; set; } = String.Empty;

    /// <summary>
    /// Both link-mode lists start as empty arrays, not null.
    /// </summary>
    [DataMember(Name = "supportedLinkModes")]
    public string[] SupportedLinkModes { get; set; } = Array.Empty<string>();

    [DataMember(Name = "advertisedLinkModes")]
    public string[] AdvertisedLinkModes { get; set; } = Array.Empty<string>();

    [VisibleMember("IDS_NETWORK_ADAPTER_BANDWIDTH")]
    [DataMember(Name = "bandwidth")]
    public long? Speed { get; set; }

    /// <summary>
    /// May be null; the two computed members below fall back to defaults in that case.
    /// </summary>
    [DataMember(Name="ipv4Properties")]
    public NetworkAdapterIPv4Properties IPv4Properties { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_ROLE")]
    [DataMember(Name = "role")]
    public NetworkAdapterRoleType Role { get; set; }

    /// <summary>
    /// Has only a getter: false when IPv4Properties is null, otherwise that object's flag, so an
    /// incoming isDhcpEnabled value cannot change it.
    /// </summary>
    [VisibleMember("IDS_NETWORK_ADAPTER_IS_DHCP")]
    [DataMember(Name = "isDhcpEnabled")]
    public bool IsDhcpEnabled => IPv4Properties?.IsDhcpEnabled ?? false;

    /// <summary>
    /// Yields an empty string when IPv4Properties or its IpAddress is null; for example, an adapter
    /// read without ipv4Properties reports an empty ipAddress.
    /// </summary>
    [VisibleMember("IDS_NETWORK_ADAPTER_IP")]
    [DataMember(Name = "ipAddress")]
    public string IpAddress => IPv4Properties?.IpAddress ?? string.Empty;

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    [DataMember(Name = "availableActions")]
    public List<NetworkAdapterActionType> AvailableActions { get; set; } = new();

    /// <summary>
    /// Creates an instance of <see cref="NetworkAdapter"/> with default settings.
    /// </summary>
    public NetworkAdapter()
    {
    }

    /// <summary>
    /// Creates an instance of <see cref="NetworkAdapter"/> and assigns identifier.
    /// </summary>
    [JsonConstructor]
    private NetworkAdapter([JsonProperty("id")] string id) : base(id)
    {
    }
}
