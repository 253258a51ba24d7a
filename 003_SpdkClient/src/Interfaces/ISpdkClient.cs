/*
 * Declares the typed client surface that application code uses for the storage service. Its
 * members parallel ISpdkProvider, but they take enums and parameter objects where the provider
 * takes strings, and they return models instead of raw strings. Some members are synchronous.
 * Others have no provider counterpart, such as hugepage, initial-config and HA header lookup or
 * removal.
 */
using Spdk.Client.Models;

namespace Spdk.Client.Interfaces
{
    public interface ISpdkClient
    {
        Task InitializeTransportAsync(Models.Enums.TransportTypeEnum transport);
        Task<IEnumerable<Models.Transport>> GetTransportsAsync();
        /// <summary>
        /// Synchronous counterpart alongside InitializeServiceAsync, so callers can pick blocking
        /// or awaited startup.
        /// </summary>
        void InitializeService(ServiceInitParams initParams);
        /// <summary>
        /// A null block device is created synchronously from a parameter object, with no async form
        /// here.
        /// </summary>
        BDev CreateNullBDevDevice(CreateBDevParams bDevParams);
        Task<BDev> CreateMallocBDevAsync(CreateBDevParams bDevParams);
        Task<BDev> DeleteMallocBDevAsync(string name);
        /// <summary>
        /// Listing is filtered in memory by the caller's predicate. Passing a filter that always
        /// returns true yields all devices.
        /// </summary>
        IEnumerable<BDev> GetBDevs(Func<BDev, bool> filter);
        void DeleteBDev(string bDevName);
        Task SaveConfigAsync(string configPath);
        void LoadConfig(string configPath);
        Task<IEnumerable<NvmeDevice>> GetNvmeDevicesAsync();
        Task AttachNvmeControllerAsync(string controllerName, Models.Enums.ControllerType nvmeType, string nvmeAddress);
        Task<IEnumerable<NvmeController>> GetNvmeControllersAsync();
        Task DetachNvmeControllerAsync(string controllerName);
        Task<IEnumerable<BDev>> GetBDevControllersAsync();
        /// <summary>
        /// Returns no model, unlike the other getters, so a caller learns only success or failure.
        /// </summary>
        Task GetBDevByNameAsync(string name);
        Task<FtlCreationResult> CreateFtlAsync(string name, string baseControllerName,
            string cacheControllerName, string coreMask, TimeSpan timeout);
        Task DeleteFtlAsync(string name);
        /// <summary>
        /// Takes the RaidLevel enum, where the provider method takes the level as a string.
        /// </summary>
        Task CreateRaidAsync(string name, long stripSizeKb, Models.Enums.RaidLevel raidLevel, IEnumerable<string> ftlNames);
        Task DeleteRaidAsync(string name);
        Task<LVolStoreCreationResult> CreateLVolStoreAsync(
            string raidName, string lvolStoreName,
            long clusterSizeBytes, Models.Enums.LVStoreClearMethod clearMethod);
        Task DeleteLVolStoreByNameAsync(string name);
        Task DeleteLVolStoreByUidAsync(string uid);
        Task<IReadOnlyCollection<LVolStore>> GetLVolStoresAsync();
        Task<LVolCreationResult> CreateLVolAsync(string lvolName, long sizeBytes, string lvStoreName);
        Task DeleteLVolAsync(string name);
        Task CreateBDevAioAsync(string volumePath, string name);
        Task DeleteBDevAioAsync(string name);
        Task CreateSubsystemAsync(
            string subsystemNqn, string serialNumber, string modelNumber);
        Task DeleteSubsystemAsync(string name);
        Task<IEnumerable<Subsystem>> GetSubsystemsAsync();
        /// <summary>
        /// Named in the singular, while the matching provider method is
        /// GetSubsystemControllersAsync.
        /// </summary>
        Task<IEnumerable<SubsystemController>> GetSubsystemControllerAsync(string subsystemNqn);
        Task AddNamespaceAsync(string subsystemNqn, string lvolName, string uuid);
        Task RemoveNamespaceAsync(string subsystemNqn, string nsid);
        Task AddListenerAsync(string subsystemNqn, Models.Enums.TransportTypeEnum transport,
            int port, string ip, Models.Enums.AnaStateType anaStateType);
        Task RemoveListenerAsync(string subsystemNqn, Models.Enums.TransportTypeEnum transport, int port, string ip);
        Task<SubsystemListener> GetListenersAsync(string subsystemName);
        Task InitializeServiceAsync();
        Task ReinitializeServiceAsync();
        /// <summary>
        /// No matching provider member exists for this or GetSpdkInitialConfigAsync.
        /// </summary>
        Task<HugePages> GetHugePages();

        Task<SpdkInitialConfig> GetSpdkInitialConfigAsync();
        Task CreateHaHeaderAsync(HaHeaderConfig header);
        Task CreateHaDeviceAsync(string haDeviceName, string haHeaderPath);
        Task<HaBDev> GetHaDeviceAsync(string haDeviceName);
        Task DeleteHaDeviceAsync(string haDeviceName);
        /// <summary>
        /// Reading and removing HA headers by path has no provider counterpart, and removal is
        /// synchronous.
        /// </summary>
        Task<HaHeader> GetHaHeaderAsync(string headerPath);
        void RemoveHaHeader(string headerPath);
        Task AppendHaNodeAsync(HaNodeConfig haNodeConfig);
        Task DeleteHaNodeAsync(string haDeviceName, string nodeId);
        Task SetHeartbeatPolicyAsync(string haDeviceName);

        /// <summary>
        /// Singular name, unlike the provider's AddHaPartnerChannelsAsync and
        /// RemoveHaPartnerChannelsAsync, and both return no result.
        /// </summary>
        Task AddHaPartnerChannelAsync(HaNodeConfig partnerConfig);

        Task RemoveHaPartnerChannelAsync(HaNodeConfig partnerConfig);
    }
}
