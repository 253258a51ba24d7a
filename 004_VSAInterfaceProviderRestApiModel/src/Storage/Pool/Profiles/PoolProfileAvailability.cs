/*
 * Describes one pool profile offered on a node: its id and type, the target devices, the allowed
 * layouts, an optional suggested layout, and disabled and suggested flags. It shares nodeId,
 * targetDevicesInfo and availablePoolLayouts with PoolProfile and adds the suggestion and the two
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class PoolProfileAvailability : ModelObject
{
    [DataMember(Name = "nodeId")]
    public String NodeId { get; set; } = string.Empty;

    [DataMember(Name = "profileId", IsRequired = true)]
    public String ProfileId { get; set; } = string.Empty;

    /// <summary>
    /// The profile type enum is serialized under profileName, not profileType.
    /// </summary>
    [DataMember(Name = "profileName", IsRequired = true)]
    public PoolProfileType ProfileType { get; set; }

    [DataMember(Name = "targetDevicesInfo", IsRequired = false)]
    public TargetDevicesInfo TargetDevicesInfo { get; set; }

    [DataMember(Name = "availablePoolLayouts")]
    public IReadOnlyCollection<AvailablePoolLayout> AvailablePoolLayouts { get; set; }

    [DataMember(Name = "suggestedPoolLayout", IsRequired = false)]
    public SuggestedPoolLayout SuggestedPoolLayout { get; set; }

    /// <summary>
    /// Both flags read false when absent.
    /// </summary>
    [DataMember(Name = "disabled", IsRequired = false)]
    public bool Disabled { get; set; }

    [DataMember(Name = "suggested", IsRequired = false)]
    public bool Suggested { get; set; }
}
