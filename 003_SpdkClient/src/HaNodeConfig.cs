using System.Collections.Generic;

namespace Spdk.Client;

/// <summary>
/// Represents the configuration for a high availability partner node in a distributed system.
/// This configuration includes the identifier of the partner node, the name of the local
/// high availability block device and the configuration of the high availability channels.
/// </summary>
public class HaNodeConfig
{
    /// <summary>
    ///    The identifier of the partner node
    /// </summary>
    public int PartnerNodeId { get; set; }
    
    /// <summary>
    ///    The local high availability block device name
    /// </summary>
    public string LocalHaBdevName { get; set; } = string.Empty;
    
    /// <summary>
    ///     The high availability channels configuration
    /// </summary>
    public IEnumerable<HaChannelConfig> HaChannels { get; set; } = Array.Empty<HaChannelConfig>();
}
