/*
 * Names the partner to delete by its NQN, a required string that starts empty.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class NvmfHaPartnerDeletionParams
{
    [DataMember(Name = "nqn", IsRequired = true)]
    public string Nqn { get; set; } = string.Empty;
}
