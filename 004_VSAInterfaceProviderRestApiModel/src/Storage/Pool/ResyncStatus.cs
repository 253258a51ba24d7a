/*
 * Carries the estimated resync time in seconds, which reads 0 when absent.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[DataContract]
public class ResyncStatus
{
    [DataMember(Name = "estimatedTimeSec")]
    public long EstimatedTimeSec{ get; set; }
}
