/*
 * Describes one storage pool as the API returns it: identity and node, three disk groups (in use,
 * hot spare, failed), each as ids and as display names, capacities in bytes, layout settings,
 * state and content flags. The only computed member is AvailableActions, rebuilt from State and
 * FailedDisks on every read, so it always matches the current values. Deserialization goes through
 * the private constructor, which passes only the id to ModelObject; other members are then set
 * through their setters, and collections keep their empty defaults when absent.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.Extensions;
using VSA.InterfaceProvider.Rest.Api.Models.Actions;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    /// <summary>
    /// Most members carry IsRequired = true, so a serializer that honors it rejects input lacking
    /// them, even where the property has a default such as an empty list.
    /// </summary>
    [ElementKey]
    [DataContract]
    public class StoragePool : ModelObject
    {
        /// <summary>
        /// The storage pool name without 'PoolName<ID>' postfix.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "poolName", IsRequired = true)]
        public string PoolName { get; set; } = string.Empty;

        /// <summary>
        /// The storage pool user friendly name (for displaying on the UI).
        /// </summary>
        [DataMember(Name = "friendlyName", IsRequired = false)]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Defines whether the pool is a general or inventory pool.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "type", IsRequired = true)]
        public StorageType Type { get; set; }

        /// <summary>
        /// The ID of the storage node where this pool is deployed.
        /// </summary>
        [DataMember(Name = "nodeId", IsRequired = true)]
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// The name of the storage node where this pool is deployed.
        /// </summary>
        [DataMember(Name = "nodeName", IsRequired = true)]
        public string NodeName { get; set; } = string.Empty;

        /// <summary>
        /// The identifiers of disks used with the pool.
        /// </summary>
        [DataMember(Name = "disksId", IsRequired = true)]
        public List<string> DisksId { get; set; } = new List<string>();

        /// <summary>
        /// The ids of hotspare disks pull to the pool.
        /// </summary>
        [DataMember(Name = "hotSpareDisksId", IsRequired = true)]
        public List<string> HotSpareDisksId { get; set; } = new List<string>();

        /// <summary>
        /// The ids of the failed disks that haven't been yet configured to not be a part of the pool.
        /// </summary>
        [DataMember(Name = "failedDisksId", IsRequired = true)]
        public List<string> FailedDisksId { get; set; } = new List<string>();

        /// <summary>
        /// The display names of disks used with the pool.
        /// </summary>
        [DataMember(Name = "disks", IsRequired = true)]
        public List<string> Disks { get; set; } = new List<string>();

        /// <summary>
        /// The display names of hotspare disks pull to the pool.
        /// </summary>
        [DataMember(Name = "hotSpareDisks", IsRequired = true)]
        public List<string> HotSpareDisks { get; set; } = new List<string>();

        /// <summary>
        /// The display names of the failed disks that haven't been yet configured to not be a part of the pool.
        /// </summary>
        [DataMember(Name = "failedDisks", IsRequired = true)]
        public List<string> FailedDisks { get; set; } = new List<string>();

        /// <summary>
        /// The information about failed disks.
        /// </summary>
        [DataMember(Name = "failedRemovedDisks", IsRequired = true)]
        public List<PersistStorageDiskModel> FailedDisksInfo { get; set; } = new List<PersistStorageDiskModel>();

        /// <summary>
        /// The information about storage pool infortamtion.
        /// </summary>
        [DataMember(Name = "storageInfo", IsRequired = false)]
        public string StorageInfo { get; set; } = string.Empty;

        /// <summary>
        /// The current state of the pool.
        /// Example: Building or critical.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "state", IsRequired = true)]
        public StorageState State { get; set; }

        /// <summary>
        /// Gets or sets the total usable capacity in bytes of the storage pool.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "usableCapacityBytes", IsRequired = true)]
        public long UsableCapacity { get; set; }

        /// <summary>
        /// Gets or sets the total raw capacity in bytes of the storage pool.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "rawCapacityBytes", IsRequired = true)]
        public long RawCapacity { get; set; }

        /// <summary>
        /// The available free space in bytes.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "freeSpaceBytes", IsRequired = true)]
        public long FreeSpace { get; set; }

        /// <summary>
        /// NumberOfGroups is set by the producer of this model; nothing in the class derives it
        /// from the disk lists.
        /// </summary>
        [DataMember(Name = "numberOfGroups", IsRequired = true)]
        public int NumberOfGroups { get; set; }

        /// <summary>
        /// PoolType goes out as poolType while Type goes out as type; the two are separate members.
        /// </summary>
        [DataMember(Name = "poolType", IsRequired = true)]
        public PoolType PoolType { get; set; }

        /// <summary>
        /// Notes for the pool.
        /// </summary>
        [DataMember(Name = "notes", IsRequired = false)]
        public string Notes { get; set; }

        /// <summary>
        /// The flag indicates that the limit for pool capacity is set. Ignored if storage is a volume.
        /// </summary>
        [DataMember(Name = "setLimitForPoolCapacity", IsRequired = true)]
        public bool SetLimitForPoolCapacity { get; set; }

        [DataMember(Name = "resyncStatus", IsRequired = false)]
        public ResyncStatus ResyncStatus { get; set; }

        /// <summary>
        /// HasVirtualDisks, HasShares and HasVolumes are independent flags supplied with the data;
        /// nothing in this class derives them from other members.
        /// </summary>
        [DataMember(Name = "hasVirtualDisks", IsRequired = true)]
        public bool HasVirtualDisks { get; set; }

        [DataMember(Name = "hasShares", IsRequired = true)]
        public bool HasShares { get; set; }

        [DataMember(Name = "hasVolumes", IsRequired = true)]
        public bool HasVolumes { get; set; }

        /// <summary>
        /// IsOldVersion and LimitedSupport are plain flags supplied with the data; nothing in this
        /// class reads them.
        /// </summary>
        [DataMember(Name = "oldVersion", IsRequired = true)]
        public bool IsOldVersion { get; set; }

        [DataMember(Name = "limitedSupport", IsRequired = true)]
        public bool LimitedSupport { get; set; }

        /// <summary>
        /// Getter-only and computed, so it is written on output but an incoming availableActions
        /// value does not change it; each read builds a new AvailablePoolActions.
        /// </summary>
        [DataMember(Name = "availableActions", IsRequired = true)]
        public AvailablePoolActions AvailableActions => GetAvailableActions();

        /// <summary>
        /// Nullable, so these layout settings can be absent (null) rather than zero.
        /// </summary>
        [DataMember(Name = "stripSizeInKb", IsRequired = false)]
        public long? StripSizeInKb { get; set; }

        [DataMember(Name = "clusterSizeInBytes", IsRequired = false)]
        public long? ClusterSizeInBytes { get; set; }

        [DataMember(Name = "clearMethod", IsRequired = false)]
        public PoolClearMethod? ClearMethod { get; set; }

        /// <summary>
        /// ChunkSize is required, unlike the nullable strip and cluster sizes above it.
        /// </summary>
        [DataMember(Name = "chunkSizeBytes", IsRequired = true)]
        public long ChunkSize { get; set; }

        /// <summary>
        /// Has no IsRequired setting, so it is optional and null when absent.
        /// </summary>
        [DataMember(Name = "disksBusProtocol")]
        public string DisksBusProtocol { get; set; }

        /// <summary>
        /// Offers Rebuild only when the pool is not Broken and the IsNullOrEmpty check finds
        /// entries in FailedDisks; the decision uses the display-name list, not FailedDisksId. For
        /// example, any state other than Broken with FailedDisks ["disk3"] gives true, while
        /// Broken, or an empty FailedDisks, gives false.
        /// </summary>
        private AvailablePoolActions GetAvailableActions()
        {
            // Rebuild is the only action in the list, so offering another action means adding
            // another GetAvailableAction entry here.
            return new AvailablePoolActions(new List<AvailableAction>
            {
                AvailablePoolActions.GetAvailableAction(PoolState.Rebuild,
                                                        State != StorageState.Broken && !FailedDisks.IsNullOrEmpty())
            });
        }

        /// <summary>
        /// The JSON member id is handed to the ModelObject base constructor; property initializers
        /// have already run, so the lists start empty before the setters apply the rest.
        /// </summary>
        [JsonConstructor]
        private StoragePool([JsonProperty("id")] string id) : base(id)
        {
        }
    }
}
