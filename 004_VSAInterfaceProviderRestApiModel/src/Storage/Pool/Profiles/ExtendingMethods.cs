/*
 * Flags which ways a pool of this layout can be changed: adding disks, adding groups or removing a
 * hot-spare disk. Each flag reads false when absent.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class ExtendingMethods
{
    [DataMember(Name = "addingDiskOptAvailable")]
    public bool AddingDiskOptAvailable { get; set; }

    [DataMember(Name = "addingGroupsOptAvailable")]
    public bool AddingGroupsOptAvailable { get; set; }

    [DataMember(Name = "removeHotSpareDiskOptAvailable")]
    public bool RemoveHotSpareDiskOptAvailable { get; set; }
}
