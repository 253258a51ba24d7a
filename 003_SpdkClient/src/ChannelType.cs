/*
 * Two channel kinds; Sync is 0 and Heartbeat 1, by declaration order.
 */
namespace Spdk.Client
{
    public enum ChannelType
    {
        Sync,
        Heartbeat
    }
}
