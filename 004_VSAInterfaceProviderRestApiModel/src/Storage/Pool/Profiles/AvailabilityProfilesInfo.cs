/*
 * Wraps the pool profile availability entries sent under availableProfiles; the sequence is null
 * until set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class AvailabilityProfilesInfo
{
    [DataMember(Name = "availableProfiles")]
    public IEnumerable<PoolProfileAvailability> AvailableProfiles { get; set; }
}
