/*
 * Describes one storage volume on a node: where it lives, its state, pool and type, its size and
 * free space in bytes, MPIO user, mount point and content flags. The obsolete UsableCapacityBytes
 * has no setter and returns SizeBytes, so both JSON members carry the same number. Two
 * constructors set the same seven string members: the private one is used for JSON and also
 * forwards the id to ModelObject, while the public one builds a volume in code without passing an
 * id.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [ElementKey]
    [DataContract]
    public class StorageVolume : ModelObject
    {
        /// <summary>
        /// The identifier of the node on which the storage volume exists.
        /// </summary>
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }

        /// <summary>
        /// The name of the node on which the storage volume exists.
        /// </summary>
        [DataMember(Name = "nodeName")]
        public string NodeName { get; set; }

        /// <summary>
        /// The name of the storage volume.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "volumeName")]
        public string VolumeName { get; set; }

        /// <summary>
        /// The storage volume state.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "state")]
        public VolumeState State { get; set; }

        /// <summary>
        /// The pool name in which the volume exists.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "pool")]
        public string Pool { get; set; }

        /// <summary>
        /// Gets or sets the total usable capacity in bytes of the storage pool.
        /// </summary>
        [System.Obsolete("Use 'SizeBytes' instead")]
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "usableCapacityBytes")]
        public long UsableCapacityBytes => this.SizeBytes;

        /// <summary>
        /// The total size in bytes.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "sizeBytes")]
        public long SizeBytes { get; set; }

        /// <summary>
        /// The available free space in bytes.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "freeSpaceBytes")]
        public long FreeSpaceBytes { get; set; }

        /// <summary>
        /// The volume type.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "type")]
        public VolumeType Type { get; set; }

        /// <summary>
        /// The user name of MPIO authentication.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "user")]
        public string User { get; set; }

        [DataMember(Name = "hasVirtualDisks")]
        public bool HasVirtualDisks { get; set; }

        [DataMember(Name = "hasSyncJournals")]
        public bool HasSyncJournals { get; set; }

        [DataMember(Name = "hasShares")]
        public bool HasShares { get; set; }

        [DataMember(Name = "hasVtls")]
        public bool HasVtls { get; set; }

        /// <summary>
        /// Exchanged as mountpoint in lower case; the constructor parameter mountPoint still binds
        /// to it because Newtonsoft matches constructor parameters to member names ignoring case.
        /// </summary>
        [DataMember(Name = "mountpoint")]
        public string MountPoint { get; set; }

        /// <summary>
        /// IsOldVersion and LimitedSupport go out as oldVersion and limitedSupport, the same names
        /// StoragePool uses.
        /// </summary>
        [DataMember(Name = "oldVersion")]
        public bool IsOldVersion { get; set; }

        [DataMember(Name = "limitedSupport")]
        public bool LimitedSupport { get; set; }

        /// <summary>
        /// Node carries no DataMember, so it is not written under the data contract; it is filled
        /// by the constructors or its setter.
        /// </summary>
        public string Node { get; set; }

        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "poolType")]
        public PoolType PoolType { get; set; }

        /// <summary>
        /// Newtonsoft calls this constructor, filling each parameter from the JSON member with the
        /// matching name, for example volumeName into VolumeName; members without a parameter, such
        /// as sizeBytes and state, are set through their setters afterwards.
        /// </summary>
        [JsonConstructor]
        private StorageVolume([JsonProperty("id")] string id,
                              string nodeId,
                              string nodeName,
                              string volumeName,
                              string pool,
                              string user,
                              string mountPoint,
                              string node) : base(id)
        {
            // These assignments repeat the public constructor so both paths yield the same string
            // members; the id is the only extra.
            NodeId = nodeId;
            NodeName = nodeName;
            VolumeName = volumeName;
            Pool = pool;
            User = user;
            MountPoint = mountPoint;
            Node = node;
        }

        /// <summary>
        /// Builds a volume in code; SizeBytes, FreeSpaceBytes, State, Type and the flags keep their
        /// zero values until set.
        /// </summary>
        public StorageVolume(
            string nodeId,
            string nodeName,
            string volumeName,
            string pool,
            string user,
            string mountPoint,
            string node)
        {
            NodeId = nodeId;
            NodeName = nodeName;
            VolumeName = volumeName;
            Pool = pool;
            User = user;
            MountPoint = mountPoint;
            Node = node;
        }
    }
}
