/*
 * Models logical volume stores and the results of script calls. A store record is mapped from
 * snake_case JSON. The creation results are immutable and carry only an id. An error record and a
 * status output envelope are serialized with Json.NET attributes.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Spdk.Client.Models
{
    public class LVolCreationResult
    {
        /// <summary>
        /// Uid has only a getter and is set once here, so a returned result cannot be changed.
        /// </summary>
        public LVolCreationResult(string uid)
        {
            Uid = uid;
        }

        public string Uid { get; }
    }

    [DataContract]
    public class LVolStore
    {
        [DataMember(Name = "uuid")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "total_data_clusters")]
        public long TotalDataClusters { get; set; }

        [DataMember(Name = "free_clusters")]
        public long FreeClusters { get; set; }

        [DataMember(Name = "block_size")]
        public long BlockSize { get; set; }

        /// <summary>
        /// Multiplying by FreeClusters or TotalDataClusters gives space in the same unit, e.g. 4
        /// free clusters of 1048576 give 4194304.
        /// </summary>
        [DataMember(Name = "cluster_size")]
        public long ClusterSizeBytes { get; set; }

        /// <summary>
        /// Filled from base_bdev, the bdev the store sits on, whatever the property name says.
        /// </summary>
        [DataMember(Name = "base_bdev")]
        public string RaidDeviceName { get; set; }
    }

    public class LVolStoreCreationResult
    {
        public LVolStoreCreationResult(string uid)
        {
            Uid = uid;
        }

        public string Uid { get; }
    }

    public class ScriptErrorResult
    {
        [JsonProperty("request")]
        public Newtonsoft.Json.Linq.JObject Request { get; set; }

        [JsonProperty("message")]
        public Newtonsoft.Json.Linq.JObject Message { get; set; }

        [JsonProperty("other_message")]
        public string OtherMessage { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }
    }

    public class ScriptOutput
    {
        [JsonProperty("status")]
        public ExecutionStatus Status { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = "Status.1.0";

        [JsonProperty("result")]
        public Newtonsoft.Json.Linq.JArray Result { get; set; }

        /// <summary>
        /// Uses the JsonProperty names, so the JSON keys are status, type and result.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
