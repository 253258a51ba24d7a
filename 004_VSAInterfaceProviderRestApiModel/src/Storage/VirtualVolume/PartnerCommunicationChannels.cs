/*
 * Groups the HA channels of one partner node under its numeric HA node id. Both members are
 * get-only and are set only through the constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class PartnerCommunicationChannels
{
    /// <summary>
    /// Stores the given sequence reference as it is, without copying it.
    /// </summary>
    public PartnerCommunicationChannels(int haNodeId, IEnumerable<PartnerHaChannelConfig> haCommunicationChannels)
    {
        HaCommunicationChannels = haCommunicationChannels;
        HaNodeId = haNodeId;
    }

    [DataMember(Name = "haNodeId", IsRequired = true)]
    public int HaNodeId { get; }

    [DataMember(Name = "communicationChannels", IsRequired = true)]
    public IEnumerable<PartnerHaChannelConfig> HaCommunicationChannels { get; }
}
