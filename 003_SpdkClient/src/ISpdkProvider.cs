/*
 * Declares the low-level operation set for a storage service. It covers NVMe-oF transports, config
 * files, NVMe controllers, FTL, RAID and logical volumes, AIO and malloc block devices, subsystems
 * with their namespaces and listeners, and HA devices and nodes. Every choice arrives as a plain
 * string, including values that ISpdkClient takes as enums. Nearly every method hands back a raw
 * string result that the caller must interpret.
 */
using Spdk.Client.Models;
using System.Threading.Tasks;

namespace Spdk.Client
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly.
    /// </summary>
    interface ISpdkProvider
    {
        Task<string> InitializeTransportAsync(string transport);
        Task<string> GetTransportsAsync();
        Task<string> SaveConfigAsync(string configPath);
        Task<string> LoadConfigAsync(string configPath);
        Task<string> GetNvmeDevicesAsync();
        Task<string> AttachNvmeControllerAsync(string controllerName, string nvmeType, string nvmeAddress);
        Task<string> GetNvmeControllersAsync();
        Task<string> DetachNvmeControllerAsync(string controllerName);
        Task<string> GetBDevControllersAsync();
        Task<string> GetBDevByNameAsync(string name);
        /// <summary>
        /// The caller supplies the timeout explicitly, separate from any default used by the other
        /// calls.
        /// </summary>
        Task<string> CreateFtlAsync(
            string name,
            string baseControllerName,
            string cacheControllerName,
            string coreMask,
            TimeSpan timeout);
        Task<string> DeleteFtlAsync(string name);
        /// <summary>
        /// The strip size is in kilobytes, and raidLevel is free text, not the RaidLevel enum. The
        /// FTL names list the member devices.
        /// </summary>
        Task<string> CreateRaidAsync(string name, long stripSizeKb,
            string raidLevel, IEnumerable<string> ftlNames);
        Task<string> DeleteRaidAsync(string name);
        Task<string> CreateLVolStoreAsync(string raidName, string lvolStoreName, long clusterSizeBytes, string clearMethod);
        Task<string> DeleteLVolStoreByNameAsync(string name);
        Task<string> DeleteLVolStoreByUidAsync(string uid);
        Task<string> GetLVolStoresAsync();
        Task<string> CreateLVolAsync(string lvolName, long sizeBytes, string lvStoreName);
        Task<string> DeleteLVolAsync(string name);
        Task<string> CreateBDevAioAsync(string volumePath, string name);
        Task<string> DeleteBDevAioAsync(string name);
        Task<string> CreateBDevMallocAsync(string name, long sizeMb);
        Task<string> DeleteBDevMallocAsync(string name);
        Task<string> CreateSubsystemAsync(string subsystemNqn, string serialNumber, string modelNumber);
        Task<string> DeleteSubsystemAsync(string name);
        Task<string> GetSubsystemsAsync();
        Task<string> GetSubsystemControllersAsync(string subsystemNqn);
        Task<string> AddNamespaceAsync(string subsystemNqn, string lvolName, string uuid);
        Task<string> RemoveNamespaceAsync(string subsystemNqn, string nsid);
        /// <summary>
        /// Transport and ANA state are strings here, and the port is a plain int with no range
        /// check at this level.
        /// </summary>
        Task<string> AddListenerAsync(string subsystemNqn, string transport, int port, string ip, string anaStateType);
        Task<string> RemoveListenerAsync(string subsystemNqn, string transport, int port, string ip);
        Task<string> InitializeServiceAsync();
        Task<string> GetListenersAsync(string subsystemName);
        Task<string> ReinitializeServiceAsync();
        Task<string> GetBlockDevicesStatusAsync();
        Task<string> CreateHaHeaderAsync(HaHeaderConfig header);
        Task<string> CreateHaDeviceAsync(string haDeviceName, string haHeaderPath);
        Task<string> GetHaDeviceAsync(string haDeviceName);
        Task<string> DeleteHaDeviceAsync(string haDeviceName);
        Task<string> AppendHaNodeAsync(HaNodeConfig haNodeConfig);
        Task<string> DeleteHaNodeAsync(string haDeviceName, string nodeId);
        Task<string> SetHeartbeatPolicyAsync(string haDeviceName);
        /// <summary>
        /// These two partner-channel calls are the only members with no string result, so a failure
        /// can only surface as an exception or a faulted task.
        /// </summary>
        Task AddHaPartnerChannelsAsync(HaNodeConfig partnerConfig);
        Task RemoveHaPartnerChannelsAsync(HaNodeConfig partnerConfig);
    }
}
