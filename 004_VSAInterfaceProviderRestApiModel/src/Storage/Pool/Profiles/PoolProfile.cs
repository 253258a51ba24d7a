/*
 * Ties a node, and optionally an existing pool, to its target devices and the pool layouts
 * available for them. The identifier comes from ModelObject.
 */
using LanroLia.Common.Data.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class PoolProfile : ModelObject
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// Marked optional in the contract, as is targetDevicesInfo below.
    /// </summary>
    [DataMember(Name = "poolId", IsRequired = false)]
    public string PoolId { get; set; }

    [DataMember(Name = "targetDevicesInfo", IsRequired = false)]
    public TargetDevicesInfo TargetDevicesInfo { get; set; }

    [DataMember(Name = "availablePoolLayouts")]
    public IReadOnlyCollection<AvailablePoolLayout> AvailablePoolLayouts { get; set; }
}
