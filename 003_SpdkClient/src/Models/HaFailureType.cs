/*
 * Maps high-availability failure states from JSON onto a C# enum. The StringEnumConverter
 * attribute makes Newtonsoft.Json read and write each member as the text in its EnumMember
 * attribute rather than as a number: LocalIoFail, for example, becomes "LOCAL_IO_FAIL".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Spdk.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum HaFailureType
    {
        /// <summary>
        /// Unknown has value 0, so an unset non-nullable HaFailureType holds Unknown, not
        /// NoFailure.
        /// </summary>
        [EnumMember(Value = @"UNKNOWN")]
        Unknown,
        [EnumMember(Value = @"NETWORK_FAIL")]
        NetworkFail,
        [EnumMember(Value = @"LOCAL_IO_FAIL")]
        LocalIoFail,
        [EnumMember(Value = @"REMOTE_IO_FAIL")]
        RemoteIoFail,
        [EnumMember(Value = @"INTERNAL_ERROR")]
        InternalError,
        [EnumMember(Value = @"DIFF_CPL_STATUSES")]
        DiffCplStatuses,
        [EnumMember(Value = @"NEW_NODE_WITH_SYNC")]
        NewNodeWithSync,
        [EnumMember(Value = @"NEW_NODE_WITHOUT_SYNC")]
        NewNodeWithoutSync,
        [EnumMember(Value = @"LOST_SYNC_CHANNELS")]
        LostSyncChannels,
        [EnumMember(Value = @"SPLITBRAIN_DETECTED")]
        SplitBrainDetected,
        [EnumMember(Value = @"SYNCING")]
        Syncing,
        [EnumMember(Value = @"LEADER_FAILED_DURING_SYNCING")]
        LeaderFailedDuringSyncing,
        [EnumMember(Value = @"NO_FAILURE")]
        NoFailure,
    }
}
