/*
 * Contract for disk operations on a node: listing physical disks by node id, both blocking and
 * async, plus async delete, wipe and rescan.
 */
using VSA.InterfaceProvider.Rest.Api.Models.Storage;

namespace RemoteNodeClient;

public interface IPartnerNodeDiskClient
{
    IEnumerable<PhysicalDisk> GetPhysicalDisk(string nodeId);
    Task<IEnumerable<PhysicalDisk>> GetPhysicalDiskAsync(string nodeId);
    Task DeleteDisksAsync(DeleteDiskParams deleteDisksParams);
    Task WipeDisksAsync(WipeDisksParams wipeDisksParams);
    /// <summary>
    /// Rescan takes the node id apart from its parameter object, unlike delete and wipe.
    /// </summary>
    Task RescanPhysicalDisksAsync(string nodeId, RescanDisksParams rescanDisksModel);
}
