/*
 * Models the network channels that HA partners use: each channel pairs a channel type with an
 * adapter id, each partner entry groups channels under a node id, and the config collects partner
 * entries for one virtual disk.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class HaCommunicationChannel
    {
        [DataMember(Name = "channelType", IsRequired = true)]
        public HaChannelType Type { get; set; }
        [DataMember(Name = "adapterId", IsRequired = true)]
        public string NetworkAdapterId { get; set; } = string.Empty;
    }
    
    [DataContract]
    public class HaPartnerCommunicationChannels
    {
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the config's partner list, this has no initializer and is null when absent.
        /// </summary>
        [DataMember(Name = "haCommunicationChannels")]
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
    }

    [DataContract]
    public class HaCommunicationChannelsConfig
    {
        [DataMember(Name = "partnersCommunicationChannels")]
        public IEnumerable<HaPartnerCommunicationChannels> HaPartnersCommunicationChannels { get; set; } = new List<HaPartnerCommunicationChannels>();
        [DataMember(Name = "virtualDiskId")]
        public string VirtualDiskId { get; set; } = string.Empty;
    }
}
