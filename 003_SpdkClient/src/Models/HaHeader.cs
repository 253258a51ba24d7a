/*
 * Describes a device's HA header as a JSON contract. A wrapper holds one device record with its
 * dedicated core, numeric id, leader election settings and local data replica bdev name. The
 * nested types take their wire names from DataMember attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Spdk.Client.Models;

[DataContract]
public class HaHeader
{
    [DataMember(Name = "ha_device")]
    public HaHeaderDevice HaDevice { get; set; }


    [DataContract]
    public class HaHeaderDevice
    {
        [DataMember(Name = "dedicated_core")]
        public int DedicatedCore { get; set; }
        [DataMember(Name = "id")]
        public ushort Id { get; set; }
        [DataMember(Name = "leader_election")]
        public LeaderElection LeaderElection { get; set; }
        [DataMember(Name = "local_node")]
        public LocalNode LocalNode { get; set; }
    }

    /// <summary>
    /// StringEnumConverter reads and writes the EnumMember values, so Nodemajority travels as
    /// NODE_MAJORITY rather than as a number or its member name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ElectionType
    {
        [EnumMember(Value = "HEARTBEAT")]
        Heartbeat,
        [EnumMember(Value = "NODE_MAJORITY")]
        Nodemajority,
        [EnumMember(Value = "NO_ELECTION")]
        NoElection,
    }


    [DataContract]
    public class LeaderElection
    {
        [DataMember(Name = "election_type")]
        public ElectionType ElectionType { get; set; }
    }

    [DataContract]
    public class LocalNode
    {
        [DataMember(Name = "data_replica")]
        public string DataReplicaBDevName { get; set; }
    }
}
