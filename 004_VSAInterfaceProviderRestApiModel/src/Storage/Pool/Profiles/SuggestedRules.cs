/*
 * One suggested grouping rule: disks per group, number of groups, whether the rule can be modified
 * and which pool types it permits.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class SuggestedRules
{
    [DataMember(Name = "numberOfDisksInGroup")]
    public int NumberDisksInGroup { get; set; }

    /// <summary>
    /// GroupSize is the property for the JSON member numberOfGroups.
    /// </summary>
    [DataMember(Name = "numberOfGroups")]
    public int GroupSize { get; set; }

    [DataMember(Name = "modificationAvailability")]
    public bool ModificationAvailability { get; set; }

    /// <summary>
    /// Contract-required, and it starts as an empty list.
    /// </summary>
    [DataMember(Name = "allowedPoolTypes", IsRequired = true)]
    public IReadOnlyCollection<PoolType> AllowedPoolTypes { get; set; } = new List<PoolType>();
}
