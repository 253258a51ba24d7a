using Spdk.Client.Models.Enums;

namespace Spdk.Client;

/// <summary>
/// The high availability channel configuration
/// </summary>
public class HaChannelConfig
{
    /// <summary>
    ///     The high availability channel type
    /// </summary>
    public Client.ChannelType Type { get; set; }

    /// <summary>
    ///     The transport type
    /// </summary>
    public TransportTypeEnum TransportType { get; set; }

    /// <summary>
    ///     The IP address
    /// </summary>
    public string Ip { get; set; } = string.Empty;

    /// <summary>
    ///     The port address
    /// </summary>
    public int Port { get; set; }
}
