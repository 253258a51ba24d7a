/*
 * Gives the grouping limits for a pool layout: whether the group count can be chosen, the minimum
 * group count and the allowed number of disks per group. It also holds optional switch targets and
 * two hot-spare limits.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;


[DataContract]
public class GroupsSettings
{
    [DataMember(Name = "numberOfGroupsOptAvailable")]
    public bool NumberOfGroupsOptAvailable { get; set; }

    [DataMember(Name = "minNumberOfGroups")]
    public int MinNumberOfGroups { get; set; }

    [DataMember(Name = "maxDisksInGroup")]
    public int MaxDisksInGroup { get; set; }

    [DataMember(Name = "minDisksInGroup")]
    public int MinDisksInGroup { get; set; }

    /// <summary>
    /// When the value is null, Json.NET leaves switchToStripe out of the output instead of writing
    /// null. switchToFlat below is handled the same way.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Name = "switchToStripe")]
    public PoolType? SwitchToStripe { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Name = "switchToFlat")]
    public PoolType? SwitchToFlat { get; set; }

    /// <summary>
    /// The serialized name is the DataMember name, spelled Then, while the property is spelled
    /// Than. Both hot-spare limits are null when not given.
    /// </summary>
    [DataMember(Name = "maxHotSpareNumberLessThen12Disks")]
    public int? MaxHotSpareNumberLessThan12Disks { get; set; }

    [DataMember(Name = "maxHotSpareNumberMoreThan11Disks")]
    public int? MaxHotSpareNumberMoreThan11Disks { get; set; }
}
