/*
 * Holds the settings that CreateHaHeaderAsync turns into script arguments: DeviceId and
 * LocalNodeId are sent as decimal text, and each HaChannels entry becomes one quoted
 * "--node_partners_channel" item.
 */
using System.Collections.Generic;

namespace Spdk.Client;

/// <summary>
/// The high availability header configuration
/// </summary>
public class HaHeaderConfig
{
    public ushort DeviceId { get; set; }
    public string HeaderPath { get; set; } = string.Empty;
    public string DeviceNqn { get; set; } = string.Empty;
    public string Uuid { get; set; } = string.Empty;
    public int LocalNodeId { get; set; }
    public IEnumerable<HaChannelConfig> HaChannels { get; set; } = Array.Empty<HaChannelConfig>();
    public string LocalBdevName { get; set; } = string.Empty;
}
