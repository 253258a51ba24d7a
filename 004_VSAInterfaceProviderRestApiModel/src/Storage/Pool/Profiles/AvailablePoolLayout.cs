/*
 * Describes one pool type that a profile allows, with its disk-count bounds, a hot-spare option
 * and nested group, space and extension settings.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class AvailablePoolLayout
{
    [DataMember(Name = "type")]
    public PoolType Type { get; set; }

    /// <summary>
    /// Both bounds read as 0 when missing from the JSON.
    /// </summary>
    [DataMember(Name = "minNumberOfDisks")]
    public int MinNumberOfDisks { get; set; }

    [DataMember(Name = "maxNumberOfDisks")]
    public int MaxNumberOfDisks { get; set; }

    [DataMember(Name = "hotSpareOptAvailable")]
    public bool HotSpareOptAvailable { get; set; }

    /// <summary>
    /// The three nested settings objects stay null when their members are absent.
    /// </summary>
    [DataMember(Name = "groupsSettings")]
    public GroupsSettings GroupsSettings { get; set; }

    [DataMember(Name = "spaceSettings")]
    public SpaceSettings SpaceSettings { get; set; }

    [DataMember(Name = "extendingMethods")]
    public ExtendingMethods ExtendingMethods { get; set; }
}
