/*
 * Lists, for one virtual disk, the communication channels of each partner. The disk id is required
 * and the partner list starts empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class PartnerHaCommunicationChannelsConfig
{
    [DataMember(Name = "virtualDiskId", IsRequired = true)]
    public string VirtualDiskId { get; set; } = string.Empty;

    /// <summary>
    /// Serialized as partnerChannels.
    /// </summary>
    [DataMember(Name = "partnerChannels")]
    public IEnumerable<PartnerCommunicationChannels> PartnersCommunicationChannels { get; set; } = new List<PartnerCommunicationChannels>();
}
