/*
 * Requests a change of a disk's synchronization journal type, naming the disk, its node and the
 * new type, with one NodeSyncJournalModel per node that says which volume holds that node's
 * journal.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class ChangeSyncStrategyModel
    {
        /// <summary>
        /// The ID of the disk where this cache exists.
        /// </summary>
        [DataMember(Name = "id", IsRequired = true)]
        public string DiskId { get; set; } = string.Empty;

        /// <summary>
        /// The new storage type.
        /// </summary>
        [DataMember(Name = "newType", IsRequired = true)]
        public SynchronizationJournalType NewType { get; set; }

        /// <summary>
        /// The ID of the node on which the storage disk exists.
        /// </summary>
        [DataMember(Name = "nodeId", IsRequired = true)]
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty array; a request must carry the nodes member.
        /// </summary>
        [DataMember(Name = "nodes", IsRequired = true)]
        public NodeSyncJournalModel[] Nodes { get; set; } = [];
    }

    [DataContract]
    public class NodeSyncJournalModel
    {
        [DataMember(Name = "nodeId", IsRequired = true)]
        public string NodeId { get; set; } = string.Empty;
        /// <summary>
        /// Optional per node, unlike NodeId; stays an empty string when not given.
        /// </summary>
        [DataMember(Name = "synchronizationJournalVolumeId")]
        public string SynchronizationJournalVolumeId { get; set; } = string.Empty;
    }
}
