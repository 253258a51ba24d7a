/*
 * Requests an HA NVMe-oF virtual volume: a name, a target name, a transport, and for each partner
 * node the backing volume, optional HA channels and target addresses.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume
{
    [DataContract]
    public class HaNvmfVirtualVolumeCreationParams
    {
        [Required(AllowEmptyStrings = false)]
        [NameValue]
        [DataMember(Name = "name")]
        public string Name { get; set; } = string.Empty;
        
        /// <summary>
        /// No Required here, so only the NameValue rule applies to TargetName.
        /// </summary>
        [NameValue]
        [DataMember(Name = "targetName", IsRequired = true)]
        public string TargetName { get; set; } = string.Empty;

        [DataMember(Name = "transport")] public TransportType TransportType { get; set; }

        /// <summary>
        /// Required rejects a null array but not an empty one, and the default is already empty.
        /// </summary>
        [Required]
        [DataMember(Name = "nodes")]
        public NvmfHaPartnerConfig[] Nodes { get; set; } = [];
    }
    
    [DataContract]
    public class NvmfHaPartnerConfig
    {
        [DataMember(Name = "nodeId", IsRequired = true)]
        public string NodeId { get; set; } = string.Empty;
        [DataMember(Name = "volumeId", IsRequired = true)]
        public string VolumeId { get; set; } = string.Empty;
        
        /// <summary>
        /// Optional and null when absent, whereas TargetAddresses defaults to an empty sequence.
        /// </summary>
        [DataMember(Name = "haCommunicationChannels", IsRequired = false)]
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
        
        [DataMember(Name = "targetAddresses", IsRequired = true)]
        public IEnumerable<TargetAddress> TargetAddresses { get; set; } = Enumerable.Empty<TargetAddress>();
    }
}
