/*
 * Models one high-availability node as JSON reports it. HaNodeDeviceBase holds the fields a node
 * shares with its partners: id, channels, sync state and role. HaNodeDevice adds the fields only
 * the described node carries, and nests its partners as HaNodeDeviceBase entries. LeaderElection
 * carries the election mode as a string enum.
 */
using System.Runtime.Serialization;
using LanroLia.Library.Utils.JsonConverters;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Spdk.Client.Models
{
    /// <summary>
    /// Under DataContract only DataMember members are serialized, and each JSON key is taken from
    /// the member's Name, such as "sync_info". A missing "role" leaves Role at
    /// NodeRoleType.Unknown, the zero value.
    /// </summary>
    [DataContract]
    public class HaNodeDeviceBase
    {
        /// <summary>
        /// Plain int, so a missing "id" leaves 0, which looks the same as a real id of 0.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        /*
         * "channels":  [
         *      {
         *          "channel_id":   3,
         *          "ip_address":   "127.0.0.1",
         *          "socket":   6021
         *      }
         *  ],
         */
        [DataMember(Name = "channels")]
        public PartnerChannel[] Channels { get; set; }

        /*
         * "sync_info":    {
         *      "sync":    {
         *          "range": 0,
         *          "status":   "NOT_REQUIRED"
         *      }
         *  },
         */
        [DataMember(Name = "sync_info")]
        public SyncInfo SyncInfo { get; set; }

        /*
         * "role": "REGULAR",
         */
        [DataMember(Name = "role")]
        public NodeRoleType Role { get; set; }
    }

    /// <summary>
    /// Partners uses the base type, so leader, client and failure keys inside a partner entry have
    /// no property to land in. Failure is nullable, so a missing "failure" gives null, which
    /// differs from NoFailure.
    /// </summary>
    [DataContract]
    public class HaNodeDevice : HaNodeDeviceBase
    {
        /*
         * "leader":   true,
         */
        [DataMember(Name = "leader")]
        public bool Leader { get; set; }

        /*
         * "partners": [{"id":   1, as for device},
         */
        [DataMember(Name = "partners")]
        public HaNodeDeviceBase[] Partners { get; set; }

        /*
         * "client_channels": [
         *      {
         *          "channel_id":   1,
         *          "ip_address":   "127.0.0.1",
         *          "socket":   6022
         *      }
         *  ],
         */
        [DataMember(Name = "client_channels")]
        public HaChannel[] ClientChannels { get; set; }

        /*
         * "client_connections":   [
         *      {
         *          "id":   1,
         *          "status":   "CONNECTED"
         *      }
         *  ],
         */
        [DataMember(Name = "client_connections")]
        public ClientConnection[] ClientConnections { get; set; }

        /*
         * "failure":  "NO_FAILURE"
         */
        [DataMember(Name = "failure")]
        public HaFailureType? Failure { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ElectionType
    {
        [EnumMember(Value = @"HEARTBEAT")]
        Heartbeat,
        [EnumMember(Value = @"NODE_MAJORITY")]
        Nodemajority,
        [EnumMember(Value = @"NO_ELECTION")]
        NoElection
    }

    /// <summary>
    /// ElectionType is not nullable, so an absent "election_type" leaves Heartbeat, the zero value.
    /// </summary>
    [DataContract]
    public class LeaderElection
    {
        [DataMember(Name = "election_type")]
        public ElectionType ElectionType { get; set; }
    }
}
