using Newtonsoft.Json;
using Spdk.Client.Models.Enums;
using System.Runtime.Serialization;

namespace Spdk.Client.Models
{
    /// <summary>
    /// Node syncing progress data representation.
    /// </summary>
    [DataContract]
    public class SyncInfo
    {
        /// <summary>
        /// True if device is syncing, false otherwise.
        /// </summary>
        [DataMember(Name = "syncing")]
        public bool Syncing { get; set; }

        /// <summary>
        /// Syncing progress data.
        /// </summary>
        [DataMember(Name = "sync_progress")]
        public SyncProgress SyncProgress { get; set; }
    }

    /// <summary>
    /// Node syncing trnasfer details.
    /// </summary>
    [DataContract]
    public class SyncProgress
    {
        /// <summary>
        /// Number of bytes to sync.
        /// </summary>
        [DataMember(Name = "total_bytes")]
        public long TotalBytes { get; set; }

        /// <summary>
        /// Number of bytes synced.
        /// </summary>
        [DataMember(Name = "synced_bytes")]
        public long SyncedBytes { get; set; }

        /// <summary>
        /// How long the synchronization process is running so far, in seconds.
        /// </summary>
        [DataMember(Name = "elapsed_sec")]
        public long ElapsedSec { get; set; }

        /// <summary>
        /// How long the synchronization process will last, in seconds.
        /// </summary>
        [DataMember(Name = "remain_sec")]
        public long RemainSec { get; set; }
    }
}
