/*
 * RAID layouts with no converter, so Newtonsoft writes them as integers: Raid_0 as 0 and Concat as
 * 1.
 */
namespace Spdk.Client.Models.Enums
{
    public enum RaidLevel
    {
        Raid_0,
        Concat
    }
}
