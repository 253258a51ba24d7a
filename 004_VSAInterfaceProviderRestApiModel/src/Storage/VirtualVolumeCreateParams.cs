/*
 * Carries a request to create a virtual volume: name, size, cache and block settings, MPIO,
 * journal type and failover strategy, plus one StorageNodeParams per participating node. Each node
 * entry validates itself through IValidatableObject, requiring a VolumeId unless the node is a
 * witness.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.InterfaceProvider.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.MiveRelNativeSDK.VirtualDisk;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [System.Serializable]
    public class VirtualVolumeCreateParams
    {
        /// <summary>
        /// Has no initializer, so an omitted nodes member leaves it null rather than empty.
        /// </summary>
        [DataMember(Name = "nodes")]
        public StorageNodeParams[] Nodes { get; set; }

        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; } = string.Empty;

        [DataMember(Name = "sizeBytes", IsRequired = true)]
        public long SizeBytes { get; set; }

        [DataMember(Name = "cacheMode", IsRequired = false)]
        public CacheModeEnum CacheMode { get; set; }

        /// <summary>
        /// Defaults to zero when cacheSize is absent; CacheMode likewise falls back to its zero
        /// value.
        /// </summary>
        [DataMember(Name = "cacheSize", IsRequired = false)]
        public long CacheSizeMb { get; set; } = 0;

        /// <summary>
        /// Create VMFS partition on this storage if true.
        /// </summary>
        [DataMember(Name = "createVmfsDatastore")]
        public bool CreateVmfsDatastore { get; set; }

        /// <summary>
        /// DefaultValue only records 512 as metadata; the property itself starts at 0 unless the
        /// serializer is set to populate defaults.
        /// </summary>
        [DataMember(Name = "blockSize", IsRequired = false)]
        [DefaultValue(512)]
        public int BlockSize { get; set; }

        /// <summary>
        /// Identifies whether Multipathing I/O is enabled.
        /// </summary>
        [DataMember(Name = "enableMpio", IsRequired = false)]
        public bool MPIO { get; set; }

        /// <summary>
        /// Synchronization Journal mode.
        /// </summary>
        [DataMember(Name = "synchronizationJournalType")]
        public SynchronizationJournalType SynchronizationJournalType { get; set; }

        [DataMember(Name = "failoverStrategy")]
        public FailoverStrategyType FailoverStrategy { get; set; }
    }

    [DataContract]
    [System.Serializable]
    public class StorageNodeParams : IValidatableObject
    {
        [DataMember(Name = "nodeId", IsRequired = true)]
        public string NodeId { get; set; } = string.Empty;
        [DataMember(Name = "priority")]
        public int Priority { get; set; } = 0;
        [DataMember(Name = "volumeId")]
        public string VolumeId { get; set; }
        [DataMember(Name = "synchronizationJournalVolumeId")]
        public string SynchronizationJournalVolumeId { get; set; }
        [DataMember(Name = "targetName")]
        public string TargetName { get; set; }
        [DataMember(Name = "enableSsh")]
        [DefaultValue(false)]
        public bool EnableSSH { get; set; } = false;
        
        [DataMember(Name = "type")]
        public EditStorageNodeType Type { get; set; }
        
        /// <summary>
        /// Null when absent; Validate does not check the channels.
        /// </summary>
        [DataMember(Name = "haCommunicationChannels")]
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }


        /// <summary>
        /// Model validation calls this for each node entry. Any type other than MiveRelWitness
        /// needs a non-empty VolumeId: a witness with VolumeId null passes, while a node of another
        /// type with VolumeId "" gets one result reading "VolumeId is null".
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();
            
            if ((Type != EditStorageNodeType.MiveRelWitness) && (string.IsNullOrEmpty(VolumeId)))
            {
                results.Add(new ValidationResult("VolumeId is null"));
            }
            
            // An empty list means the entry is valid.
            return results;
        }
    }
}
