/*
 * Wraps the REST API of a remote storage node. Read-only queries and small changes go straight
 * through RemoteHostClient as GET, POST or DELETE calls, each with its own millisecond timeout
 * from the constants below. Operations that start work on the node go through IRemoteTaskTracker,
 * which yields a TaskPlainModel. Most of those methods block the calling thread until that task
 * ends, while a few return the Task unawaited. Both collaborators are passed to the constructor,
 * kept for the client's lifetime and shared with the file shares client built there. Missing
 * responses are handled per method: some return null, some return an empty result and some throw.
 */
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json.Linq;
using NLog;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Log;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.RemoteAgent.Shared.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VSA.InterfaceProvider.Rest.Api.Models;
using VSA.InterfaceProvider.Rest.Api.Models.Appliance;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using VSA.InterfaceProvider.Rest.Api.Models.Environment;
using VSA.InterfaceProvider.Rest.Api.Models.Events;
using VSA.InterfaceProvider.Rest.Api.Models.FileServices;
using VSA.InterfaceProvider.Rest.Api.Models.Network;
using VSA.InterfaceProvider.Rest.Api.Models.Network.HA;
using VSA.InterfaceProvider.Rest.Api.Models.Services;
using VSA.InterfaceProvider.Rest.Api.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using VSA.InterfaceProvider.Rest.Api.Models.Task;
using VSA.InterfaceProvider.Rest.Api.Models.UserManagement;
using VSA.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using VSA.InterfaceProvider.Rest.Api.Models.Volumes;
using LanroLia.RemoteAgent.Remote;
using Profiles = VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using Task = System.Threading.Tasks.Task;

namespace RemoteNodeClient
{
    /// <summary>
    /// Represents a partner node client.
    /// </summary>
    public class PartnerNodeClient : IPartnerNodeClient, IPartnerNodePoolClient, IPartnerNodeVolumeClient, IHaNetworkValidator, IPartnerVirtualVolumeClient
    {
        /// <summary>
        /// 3,600,000 ms is one hour. Only storage volume creation and deletion use it.
        /// </summary>
        private const int _oneHourTimeoutMs = 3600_000;

        /// <summary>
        /// 300,000 ms is five minutes. Used for NVMe-oF simple virtual volume creation, virtual
        /// volume deletion and the volume info query.
        /// </summary>
        private const int _defaultTimeoutMs = 300_000;
        /// <summary>
        /// 20,000 ms is the total time WaitAsyncCommand keeps polling before it throws
        /// TimeoutException.
        /// </summary>
        private const int _asyncCommandTimeoutMs = 20_000;
        /// <summary>
        /// 60,000 ms is one minute. Used for HA network validation and as the fallback for prepare
        /// and rollback, and also for user management, adding appliances, SPDK preparation and HA
        /// node validation.
        /// </summary>
        private const int _slowOperationRequestTimeoutMs = 60_000;
        /// <summary>
        /// 7,000 ms applies to most GET queries and to small POSTs whose answer comes back in the
        /// same response.
        /// </summary>
        private const int _fastOperationRequestTimeoutMs = 7_000;
        /// <summary>
        /// 900,000 ms is fifteen minutes. Pool creation waits this long on the task tracker.
        /// </summary>
        private const int _createPoolrequestTimeoutMs = 900_000;
        /// <summary>
        /// 180,000 ms is three minutes. Besides the disk state check, the NVMe-oF HA partner
        /// creation and removal calls reuse it.
        /// </summary>
        private const int _checkDisksStateTimeoutMs = 180_000;
        /// <summary>
        /// 60,000 ms is the limit for the rescan task started by RescanPhysicalDisks.
        /// </summary>
        private const int _rescanDisksStateTimeoutMs = 60_000;
        /// <summary>
        /// 900,000 ms covers pool editing, and DeletePool and ChangeDiskSize reuse it as well.
        /// </summary>
        private const int _editPoolTimeoutMs = 900_000;
        /// <summary>
        /// Fifteen minutes for the pool rebuild task started through a PUT.
        /// </summary>
        private const int _rebuildPoolTimeoutMs = 900_000;

        /// <summary>
        /// Gets the IP address of the target host.
        /// </summary>
        public string Ip => _remoteHostClient.Ip;

        /// <summary>
        /// Each client instance takes the platform's default NLog logger when it is constructed.
        /// </summary>
        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        /// <summary>
        /// Performs direct request/response calls whose deserialized body is the method's result.
        /// It is also the source of the public Ip property.
        /// </summary>
        private RemoteHostClient _remoteHostClient;
        /// <summary>
        /// Starts operations that run as tasks on the remote node and resolve to a TaskPlainModel
        /// describing that task.
        /// </summary>
        private IRemoteTaskTracker _taskTracker;
        /// <summary>
        /// Created once in the constructor and exposed read-only through FileSharesClient.
        /// </summary>
        private IPartnerNodeFileSharesClient _partnerNodeFileSharesClient;

        /// <summary>
        /// File shares client.
        /// </summary>
        public IPartnerNodeFileSharesClient FileSharesClient => _partnerNodeFileSharesClient;

        /// <summary>
        /// Initializes object instance.
        /// </summary>
        /// <param name="remoteHostClient"></param>
        /// <param name="taskTracker"></param>
        public PartnerNodeClient(RemoteHostClient remoteHostClient, IRemoteTaskTracker taskTracker)
        {
            _remoteHostClient = remoteHostClient;
            _taskTracker = taskTracker;
            // The file shares client gets the same host client and tracker, so its calls target
            // the same node under the same tracking as this class.
            _partnerNodeFileSharesClient = new PartnerNodeFileSharesClient(remoteHostClient, taskTracker);
        }

        /// <summary>
        /// Gets the alerts of the remote node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public async Task<List<AlertModel>> GetAlertsAsync(string nodeId)
        {
            _logger.DebugMethodStarted("Get alerts from remote node. [Node ID: " + nodeId + "]");

            string endpoint = $"/api/v1/events/alerts?nodeId={nodeId}";
            // The node ID travels only as a query parameter. The remote side is trusted to filter
            // by it.
            var alerts = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<AlertModel>>(endpoint, _fastOperationRequestTimeoutMs);

            _logger.DebugMethodFinished("Get alerts from remote node is completed. [Node ID: " + nodeId + "]");

            // A null container or a null collection yields null, not an empty list, so callers
            // must check before iterating.
            return alerts?.Collection?.ToList();
        }

        /// <summary>
        /// Gets information about the node's network configuration.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public async Task<List<NetworkAdapter>> GetNodeNetworkAsync(string nodeId)
        {
            _logger.Info("Get node networks from remote node. [Node ID: " + nodeId + "]");

            string endpoint = $"/api/v1/network/adapters?nodeId={nodeId}";
            // Same shape as the alerts query, but it logs at Info rather than through the debug
            // method-start and method-finish helpers.
            var networkAdaptersList = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<NetworkAdapter>>(endpoint, _fastOperationRequestTimeoutMs);

            _logger.Info("Get node networks from remote node is completed. [Node ID: " + nodeId + "]");

            return networkAdaptersList?.Collection?.ToList();
        }

        /// <summary>
        /// Gets information about the node's RDMA support.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public async Task<List<RdmaSupportInfo>> GetRdmaSupportAsync(string nodeId)
        {
            _logger.Info("Get RDMA support info from remote node. [Node ID: " + nodeId + "]");

            string endpoint = $"/api/v1/network/adapters/checkRdmaSupport?nodeId={nodeId}";
            var rdmaSupportInfos = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<RdmaSupportInfo>>(endpoint, _fastOperationRequestTimeoutMs);

            _logger.Info("Get RDMA support info from remote node is completed. [Node ID: " + nodeId + "]");

            // Returns null when the node sends no body or no collection.
            return rdmaSupportInfos?.Collection?.ToList();
        }

        /// <summary>
        /// Update the configuration of the network settings on selected adapter.
        /// Available settings: IP address, VLAN Id, Description, MTU (RDMA mode must be disabled).
        /// </summary>
        /// <param name="adapterSettings"></param>
        /// <returns></returns>
        public void UpdateNodeNetworkAdapterSettings(NetworkAdapterSettingsWithNodeId adapterSettings)
        {
            var endpoint = $"/api/v1/network/adapters";
            // The whole settings object is serialized into the Info log before sending, so every
            // field of the request appears in the log.
            _logger.Info($"Send POST request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(adapterSettings)}'");
            // Blocks the caller until the tracker's task ends and discards the result. If the
            // tracker returns a null task, the call returns at once without waiting.
            _taskTracker.ExecutePostTaskAsync(endpoint, adapterSettings)?.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the async tasks.
        /// </summary>
        /// <returns>The async tasks.</returns>
        public async Task<IEnumerable<TaskPlainModel>> GetTasksAsync(PaginationParams pagination, string nodeId)
        {
            _logger.Info($"Get tasks from node with ID {nodeId}. [PageIndex: {pagination.PageNumber}, PageSize: {pagination.PageSize}, Order: {pagination.Order.ToString()}]");
            // Values are interpolated without URL encoding. Order is written with its ToString
            // form, and includeProgress=true asks the node to include progress in each task.
            string endpoint = $"/api/v1/tasks?PageSize={pagination.PageSize}&PageNumber={pagination.PageNumber}&Order={pagination.Order}&NodeId={nodeId}&includeProgress=true";

            var tasksList = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<TaskPlainModel>>(endpoint, _fastOperationRequestTimeoutMs);
            var tasks = tasksList?.Collection;
            // A missing body or collection is logged as an error and turned into null. Unlike
            // GetEventsAsync, this method gives back no empty fallback.
            if (tasks == null)
            {
                _logger.Error("Error receiving a tasks data. [NodeId: " + nodeId + "]");
                return null;
            }

            // The lambda overload defers JSON serialization of the whole list, so that cost is
            // paid only when Trace logging is enabled.
            _logger.Trace(() => "Async tasks data: " + tasks.ToJsonNew());

            return tasks;
        }

        /// <summary>
        /// Gets the task.
        /// </summary>
        /// <returns>The task.</returns>
        /// <param name="taskId">Task identifier.</param>
        public TaskPlainModel GetTask(string taskId)
        {
            _logger.Info("Get task with ID " + taskId + " from partner node.");

            string endpoint = $"/api/v1/tasks/{taskId}";
            // A synchronous GET that blocks for up to 7 seconds. WaitAsyncCommand calls it on each
            // polling round.
            var task = _remoteHostClient.ExecuteGetCommand<TaskPlainModel>(endpoint, _fastOperationRequestTimeoutMs);
            if (task == null)
            {
                _logger.Error("Error receiving a task data. [Task Id: " + taskId + "]");
                return null;
            }
            // The Info log line dereferences the returned model, which is safe here because the
            // null case returned above.
            _logger.Info($"Async task data. [Id: {task.Id}, Duration: {task.Duration}, Proggress: {task.Progress}, Status: {task.Status}, CurrentOperation: {task.CurrentOperation}, StatusCode: {task.StatusCode}]");

            return task;
        }


        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <returns>The events.</returns>
        public async Task<CollectionPageContainer<EventModel>> GetEventsAsync(PaginationParams pagination, string nodeId)
        {
            _logger.Info($"Get events from node with ID {nodeId}. [PageIndex: {pagination.PageNumber}, PageSize: {pagination.PageSize}, Order: {pagination.Order.ToString()}]");
            string endpoint = $"/api/v1/events/pages?PageSize={pagination.PageSize}&PageNumber={pagination.PageNumber}&Order={pagination.Order}&NodeId={nodeId}";
            // Uses the paged container type, which, unlike CollectionContainer, is what this
            // method returns directly to the caller.
            var events = await _remoteHostClient.ExecuteGetCommandAsync<CollectionPageContainer<EventModel>>(endpoint, _fastOperationRequestTimeoutMs);

            if (events == null)
            {
                _logger.Error("Error receiving a events data. [NodeId: " + nodeId + "]");
                // On a missing response, callers get a new empty page container instead of null,
                // so they can read it without a null check.
                return new CollectionPageContainer<EventModel>();
            }
            // Both debug and trace messages are built inside lambdas, so Count() and serialization
            // run only when those log levels are enabled.
            _logger.Debug(() => $"Events received: {events.Collection.Count()}");
            _logger.Trace(() => "Events data: " + events.ToJsonNew());

            return events;
        }

        /// <summary>
        /// Ha network validation.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="networksConfig"></param>
        /// <returns></returns>
        public IEnumerable<NetworkValidationResult> ValidateLocalNetwork(string nodeId, HaNetworksValidationConfig networksConfig)
        {
            _logger.Info("Validate local network on partner node with Id '" + nodeId + "'.]");
            _logger.Debug("Network config: " + networksConfig.ToJsonNew());

            string endpoint = $"/api/v1/network/ha/validateLocalNetworkConfig";
            // Only the config object is posted. The nodeId parameter appears in log messages
            // alone.
            var response = _remoteHostClient.ExecutePostCommand<List<NetworkValidationResult>>(endpoint, networksConfig, _slowOperationRequestTimeoutMs);

            _logger.Info("Validation of the local network on the partner node is completed. [Node Id: " + nodeId + "]");

            // A null response becomes an empty sequence, so callers can enumerate the result
            // without a null check.
            return response ?? Enumerable.Empty<NetworkValidationResult>();
        }


        public NetworkValidationPreparingResult PrepareLocalNetwork(string nodeId, HaNetworksConfig networksConfig, TimeSpan? timeout = null)
        {
            _logger.Info("Prepare local network on partner node with Id '" + nodeId + "'.]");
            _logger.Debug("Network config: " + networksConfig.ToJsonNew());

            string endpoint = $"/api/v1/network/ha/prepareLocalNetwork";
            // Example: a 90-second TimeSpan gives 90,000 ms, and null gives the 60,000 ms default.
            // The cast drops fractional milliseconds, and the value must fit in an int, which is
            // about 24.8 days.
            int executionTimeout = timeout.HasValue ? (int)timeout.Value.TotalMilliseconds : _slowOperationRequestTimeoutMs;

            // The result is returned as received and may be null if the host client yields
            // nothing.
            var response = _remoteHostClient.ExecutePostCommand<NetworkValidationPreparingResult>(endpoint, networksConfig, executionTimeout);

            _logger.Info("Preparing of the local network on the partner node is completed. [Node Id: " + nodeId + "]");

            return response;
        }

        public void RollbackLocalNetwork(string nodeId, IEnumerable<Transaction> transactions, TimeSpan? timeout = null)
        {
            _logger.Info("Rollback local network on partner node with Id '" + nodeId + "'.]");
            _logger.Debug("Transactions: " + transactions.ToJsonNew());

            string endpoint = $"/api/v1/network/ha/rollbackLocalNetwork";
            int executionTimeout = timeout.HasValue ? (int)timeout.Value.TotalMilliseconds : _slowOperationRequestTimeoutMs;

            // The transactions are posted as the body. The string response is used only in the
            // completion log line.
            var response = _remoteHostClient.ExecutePostCommand<string>(endpoint, transactions, executionTimeout);

            _logger.Info("Rollback of the local network on the partner node is completed. [Node Id: " + nodeId + $", Request: {response}]");
        }

        /// <summary>
        /// Adds a new appliance to the node cluster.
        /// </summary>
        /// <param name="appliance"></param>
        /// <returns></returns>
        public AddAppliance AddAppliance(string nodeId, AddAppliance appliance)
        {
            string endpoint = $"/api/v1/storage/nodes/{nodeId}/add";
            // Uses a literal 30,000 ms (30 seconds), which sits between the fast and slow
            // constants. The node ID goes in the path and the appliance object goes in the body.
            var joinResult = _remoteHostClient.ExecutePostCommand<AddAppliance>(endpoint, appliance, 30_000);

            return joinResult;
        }

        /// <summary>
        /// Retrieves the license applied on the remote node. Based on the result produces:
        /// <br/>- the number of nodes that can be added to the cluster, or
        /// <br/>- the number of disks that can be used in pools.
        /// </summary>
        /// <returns></returns>
        public async Task<StorageNodeLicense> GetLicenseAsync(string nodeId)
        {
            string endpoint = $"/api/v1/servicehost/license";
            // The endpoint carries no node ID. nodeId is used only in the error log and exception
            // text.
            var license = await _remoteHostClient.ExecuteGetCommandAsync<StorageNodeLicense>(endpoint, _fastOperationRequestTimeoutMs);
            if (license == null)
            {
                _logger.Error("Cannot get remote node license with ID '" + nodeId);
                // Throws a plain Exception, not returning null, so callers that can live without a
                // license must catch it.
                throw new Exception("Cannot get remote node license with ID '" + nodeId + "'");
            }
            return license;
        }

        /// <summary>
        /// Retrieves information about the storage node, using its node Id (serial number).
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="includeNetworkAdapters"></param>
        /// <param name="includeSshInfo"></param>
        /// <param name="includeHardwareInfo"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<StorageNode> GetStorageNodeAsync(string nodeId, bool includeNetworkAdapters = true, bool includeSshInfo = false, bool includeHardwareInfo = false)
        {
            // Booleans interpolate as "True" or "False". The Id query parameter asks for one node,
            // yet the next line still filters the reply.
            string endpoint = $"/api/v1/managedAppliances?Id={nodeId}&includeNetworkAdapters={includeNetworkAdapters}&includeSshInfo={includeSshInfo}&includeHardwareInfo={includeHardwareInfo}";
            // Keeps only an entry whose Id exactly equals nodeId. Example: a reply listing nodes A
            // and B with nodeId B returns B, and a reply listing only A falls through to the
            // exception.
            var node = (await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<StorageNode>>(endpoint, _fastOperationRequestTimeoutMs))?.Collection?.FirstOrDefault(p => p.Id == nodeId);
            if (node == null)
            {
                _logger.Error("Remote node with ID '" + nodeId + "' not found in response.");
                throw new Exception("Cannot get remote node with ID '" + nodeId + "'");
            }
            return node;
        }

        /// <summary>
        /// Retrieves information about the available storage nodes.
        /// </summary>
        /// <param name="includeNetworkAdapters"></param>
        /// <param name="includeSshInfo"></param>
        /// <returns></returns>
        public async Task<List<StorageNode>> GetStorageNodesAsync(bool includeNetworkAdapters = false, bool includeSshInfo = false)
        {
            string endpoint = $"/api/v1/managedAppliances?includeNetworkAdapters={includeNetworkAdapters}&includeSshInfo={includeSshInfo}";
            var nodesResults = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<StorageNode>>(endpoint, _fastOperationRequestTimeoutMs);

            // Always returns a list, which is empty when the response, its collection, or both are
            // null.
            return nodesResults?.Collection?.ToList() ?? new List<StorageNode>();
        }

        /// <summary>
        /// Retrieves the list of storage pools on the remote node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<StoragePool>> GetStoragePoolsAsync(string nodeId)
        {
            string endpoint = $"/api/v1/pools?nodeId={nodeId}";

            var pools = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<StoragePool>>(endpoint, _fastOperationRequestTimeoutMs);

            // Missing data gives an empty sequence, matching the other pool and virtual volume
            // getters.
            return pools?.Collection ?? Enumerable.Empty<StoragePool>();
        }

        /// <summary>
        /// Retrieves the list of profiles that can be created via the physical disks provided in request.
        /// </summary>
        public Profiles.AvailabilityProfilesInfo GetPoolsProfiles(DiskIdentity[] disks)
        {
            string endpoint = $"/api/v1/pools/profiles";

            // POST is used so the disk identity array can travel as the request body. The result
            // may be null.
            return _remoteHostClient.ExecutePostCommand<Profiles.AvailabilityProfilesInfo>(endpoint, disks, _fastOperationRequestTimeoutMs);
        }

        /// <summary>
        /// Retrieves the list of profiles that can be created via the pool identity provided in request.
        /// </summary>
        public Profiles.PoolProfile GetPoolProfileBasedAvailableConfigurations(PoolIdentity poolIdentity)
        {
            string endpoint = $"/api/v1/pools/availableConfigurations";

            // Posts the pool identity and returns the node's profile description as-is, null
            // included.
            return _remoteHostClient.ExecutePostCommand<Profiles.PoolProfile>(endpoint, poolIdentity, _fastOperationRequestTimeoutMs);
        }

        /// <summary>
        /// Retrieves the list of virtual volumes available on the remote node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<VirtualVolume>> GetVirtualVolumesAsync(string nodeId)
        {
            string endpoint = $"/api/v1/virtualDisks?nodeId={nodeId}";

            var virtualVolumes = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<VirtualVolume>>(endpoint, _fastOperationRequestTimeoutMs);

            // The virtualDisks endpoint backs the VirtualVolume type, and a missing response
            // yields an empty sequence.
            return virtualVolumes?.Collection ?? Enumerable.Empty<VirtualVolume>();
        }

        /// <summary>
        /// Retrieves storage volumes.
        /// </summary>
        /// <param name="nodeId"> node id </param>
        /// <returns></returns>
        public async Task<IEnumerable<VSA.InterfaceProvider.Rest.Api.Models.Storage.StorageVolume>> GetStorageVolumesAsync(string nodeId)
        {
            string endpoint = $"/api/v1/volumes?nodeId={nodeId}";

            var storageVolumes = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<VSA.InterfaceProvider.Rest.Api.Models.Storage.StorageVolume>>(endpoint, _fastOperationRequestTimeoutMs);

            // Unlike pools and virtual volumes, a missing collection is returned as null here.
            return storageVolumes?.Collection;
        }

        public void CreateSimpleVirtualVolume(VirtualVolumeCreateParams createParams)
        {
            string endpoint = $"/api/v1/virtualDisks/simple/create";

            // A direct POST under the 7-second limit with no task tracking. Any response body is
            // ignored, so completion of the volume build is not awaited.
            _remoteHostClient.ExecutePostCommand(endpoint, createParams, _fastOperationRequestTimeoutMs);
        }

        public TaskPlainModel CreateNvmfSimpleVirtualVolume(NvmfVirtualVolumeCreationParams createNvmfVirtualDiskModel)
        {
            string endpoint = $"/api/v1/virtualDisks/swstandalonenvmf/create";

            _logger.Info($"Send POST request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(createNvmfVirtualDiskModel)}'");
            // Goes through the task tracker with a five-minute limit, after logging the serialized
            // parameters.
            var task = _taskTracker.ExecutePostTaskAsync(endpoint, createNvmfVirtualDiskModel, _defaultTimeoutMs);

            // Blocks until the tracker's task finishes. If the tracker returns null, the method
            // returns null.
            return task?.GetAwaiter().GetResult();
        }

        public void DeleteAppliance(DeleteAppliance data)
        {
            // The appliance ID is placed in the path, and the whole object is also sent as the
            // DELETE body.
            string endpoint = $"/api/v1/storage/nodes/{data.ApplianceId}/remove";

            _remoteHostClient.ExecuteDeleteCommand(endpoint, data, _fastOperationRequestTimeoutMs);
        }

        public TaskPlainModel CreatePool(CreationPoolsParamsModel creationPool)
        {
            string endpoint = $"/api/v1/pools";

            _logger.Info($"Send POST request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(creationPool)}'");
            // Pool creation may run up to fifteen minutes. The call blocks the thread for that
            // whole time.
            var task = _taskTracker.ExecutePostTaskAsync(endpoint, creationPool, _createPoolrequestTimeoutMs);
            return task?.GetAwaiter().GetResult();
        }

        public TaskPlainModel CreateStorageVolume(CreateVolumesParams createVolumeParams)
        {
            string endpoint = $"/api/v1/volumes";

            _logger.Info($"Send POST request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(createVolumeParams)}'");
            // Volume creation may run up to an hour, and the calling thread stays blocked until it
            // ends.
            var task = _taskTracker.ExecutePostTaskAsync(endpoint, createVolumeParams, _oneHourTimeoutMs);
            return task?.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Retrieves the list of physical disks on the remote node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public IEnumerable<PhysicalDisk> GetPhysicalDisk(string nodeId)
        {
            string endpoint = $"/api/v1/disks?nodeId={nodeId}";

            // A synchronous twin of GetPhysicalDiskAsync on the same endpoint. Both return null
            // when the response has no collection.
            var physicalDisk = _remoteHostClient.ExecuteGetCommand<CollectionContainer<PhysicalDisk>>(endpoint, _fastOperationRequestTimeoutMs);

            return physicalDisk?.Collection;
        }

        public async Task<IEnumerable<PhysicalDisk>> GetPhysicalDiskAsync(string nodeId)
        {
            string endpoint = $"/api/v1/disks?nodeId={nodeId}";

            var physicalDisk = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<PhysicalDisk>>(endpoint, _fastOperationRequestTimeoutMs);

            return physicalDisk?.Collection;
        }

        /// <summary>
        /// Rescan the storage drives on the remote node.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="rescanDisksModel"></param>
        /// <returns></returns>
        public TaskPlainModel RescanPhysicalDisks(string nodeId, RescanDisksParams rescanDisksModel)
        {
            // The nodeId parameter is not used in the request. The target comes only from the
            // posted rescan model.
            string endpoint = "/api/v1/disks/rescan";

            var task = _taskTracker.ExecutePostTaskAsync(endpoint, rescanDisksModel, _rescanDisksStateTimeoutMs);
            return task?.GetAwaiter().GetResult();
        }

        public TaskPlainModel CheckDiskState(CheckDiskStateParams checkDisksStateParams)
        {
            string endpoint = "/api/v1/disks/checkState";

            // Blocks for up to three minutes while the node checks disk state.
            var task = _taskTracker.ExecutePostTaskAsync(endpoint, checkDisksStateParams, _checkDisksStateTimeoutMs);

            return task?.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Edit pool on remote node.
        /// </summary>
        /// <param name="editingPool"></param>
        /// <returns></returns>
        public TaskPlainModel EditPool(EditingPoolParams editingPool)
        {
            string endpoint = $"/api/v1/pools";

            // Sends a PUT to the same path that CreatePool POSTs to and DeletePool DELETEs from.
            // The HTTP verb alone selects the operation.
            var task = _taskTracker.ExecutePutTask(endpoint, editingPool, _editPoolTimeoutMs);

            return task?.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Rebuild pool on remote node.
        /// </summary>
        /// <param name="rebuildPoolParams"></param>
        /// <returns></returns>
        public TaskPlainModel RebuildPool(RebuildPoolParams rebuildPoolParams)
        {
            string endpoint = $"/api/v1/pools/rebuild";

            // Rebuild is a PUT on its own sub-path with a fifteen-minute task limit.
            var task = _taskTracker.ExecutePutTask(endpoint, rebuildPoolParams, _rebuildPoolTimeoutMs);

            return task?.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Delete pool from remote node.
        /// </summary>
        /// <param name="deletePoolParams"></param>
        /// <returns></returns>
        public TaskPlainModel DeletePool(DeletePoolParams deletePoolParams)
        {
            string endpoint = $"/api/v1/pools";

            // Uses the edit timeout, so deleting a pool may also block for up to fifteen minutes.
            var task = _taskTracker.ExecuteDeleteTask(endpoint, deletePoolParams, _editPoolTimeoutMs);

            return task?.GetAwaiter().GetResult();
        }

        public Task<TaskPlainModel> DeleteVirtualVolume(VirtualVolumeDeleteParamsModel deleteVirtualDiskParams)
        {
            string endpoint = $"/api/v1/virtualDisks";

            // Returns the tracker's task without waiting, so the caller decides when to await the
            // deletion.
            return _taskTracker.ExecuteDeleteTask(endpoint, deleteVirtualDiskParams, _defaultTimeoutMs);
        }

        public TaskPlainModel ChangeDiskSize(VirtualVolumeEditParams virtualVolumeEditParams)
        {
            // The disk ID from the parameters goes in the path, while the same object is also the
            // POST body.
            string endpoint = $"/api/v1/virtualDisks/{virtualVolumeEditParams.DiskId}";

            _logger.Info($"Send POST request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(virtualVolumeEditParams)}'");

            // A resize is a POST to the disk's own path, tracked with the fifteen-minute pool edit
            // limit.
            var task = _taskTracker.ExecutePostTaskAsync(endpoint, virtualVolumeEditParams, _editPoolTimeoutMs);

            return task?.GetAwaiter().GetResult();
        }

        public TaskPlainModel DeleteStorageVolume(DeleteVolumeParams deleteStorageVolumeParams)
        {
            string endpoint = $"/api/v1/volumes";

            _logger.Info($"Send DELETE request to endpoint '{endpoint}' with body '{Newtonsoft.Json.JsonConvert.SerializeObject(deleteStorageVolumeParams)}'");
            var task = _taskTracker.ExecuteDeleteTask(endpoint, deleteStorageVolumeParams, _oneHourTimeoutMs);
            // Waits with .Result, not GetAwaiter().GetResult(). A failure therefore surfaces
            // wrapped in AggregateException, unlike the other blocking methods here.
            return task?.Result;
        }

        public async Task<VolumesInfoModel> GetStorageVolumeInfoAsync(GetVolumesInfoModel getVolumesInfo)
        {
            string endpoint = $"/api/v1/volumes/info";
            // Adds one repeated "volume" key per entry. An empty Volumes list leaves the bare
            // path, and a null list throws when enumerated.
            foreach (var volume in getVolumesInfo.Volumes)
            {
                // AddQueryString uses '?' for the first pair and '&' for later ones, and it
                // URL-encodes the value. Example: volumes (n1,v1) and (n2,v2) give volume=n1;v1
                // and volume=n2;v2 with ';' encoded.
                endpoint = QueryHelpers.AddQueryString(endpoint, "volume", $"{volume.NodeId};{volume.VolumeId}");
            }

            // This query gets the five-minute default timeout rather than the fast one.
            return await _remoteHostClient.ExecuteGetCommandAsync<VolumesInfoModel>(endpoint, _defaultTimeoutMs);
        }

        /// <summary>
        /// Get operation system environment information of the host.
        /// </summary>
        /// <returns></returns>
        public Task<EnvironmentVmInfo> GetEnvironmentInfo()
        {
            string endpoint = ("/api/v1");

            // Queries the API root and returns the task unawaited.
            return _remoteHostClient.ExecuteGetCommandAsync<EnvironmentVmInfo>(endpoint, _fastOperationRequestTimeoutMs);
        }

        /// <summary>
        /// Get time zone info.
        /// </summary>
        /// <returns></returns>
        public HostTimeZoneSettingsModel GetTimeZoneInfo()
        {
            string endpoint = ($"/api/v1/servicehost/timeZone");

            // A synchronous GET, so the calling thread blocks for up to 7 seconds.
            return _remoteHostClient.ExecuteGetCommand<HostTimeZoneSettingsModel>(endpoint, _fastOperationRequestTimeoutMs);
        }

        public JoinSettings GetJoinSettings()
        {
            var endpoint = $"/api/v1/storage/nodes/joinSettings";

            // A synchronous GET that returns whatever the host client deserializes, null included.
            return _remoteHostClient.ExecuteGetCommand<JoinSettings>(endpoint, _fastOperationRequestTimeoutMs);
        }

        public void ChangeServiceState(string serviceId, ChangeSystemServiceStateParams systemServiceStateParams)
        {
            // The service ID is placed raw in the path. The desired state travels as the POST
            // body, and no response is read.
            string endpoint = $"/api/v1/servicehost/servicemanager/services/{serviceId}/state";

            _remoteHostClient.ExecutePostCommand(endpoint, systemServiceStateParams, _fastOperationRequestTimeoutMs);
        }

        public async Task<IEnumerable<UserAccessData>> GetUsersAsync(string nodeId)
        {
            string endpoint = $"/api/v1/users?nodeId={nodeId}";

            var getUsersResult = await _remoteHostClient.ExecuteGetCommandAsync<CollectionContainer<UserAccessData>>(endpoint, _fastOperationRequestTimeoutMs);
            var users = getUsersResult?.Collection;

            // A missing response yields an empty sequence, not null.
            return users ?? Enumerable.Empty<UserAccessData>();
        }

        public TaskPlainModel CreateUser(UserCreationContext creationContext)
        {
            string endpoint = $"/api/v1/users/createUser";

            // No null-conditional is used here, so these user methods expect the tracker to return
            // a non-null task and block on it for up to a minute.
            return _taskTracker.ExecutePostTaskAsync(endpoint, creationContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public TaskPlainModel CreatePrivilegedUser(PrivilegedUserCreationContext creationContext)
        {
            string endpoint = $"/api/v1/users/createPrivilegedUser";

            return _taskTracker.ExecutePostTaskAsync(endpoint, creationContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public TaskPlainModel EditUser(UserEditContext editContext)
        {
            string endpoint = $"/api/v1/users/editUser";

            return _taskTracker.ExecutePostTaskAsync(endpoint, editContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public TaskPlainModel EditPrivilegedUser(PrivilegedUserEditContext editContext)
        {
            string endpoint = $"/api/v1/users/editPrivilegedUser";

            return _taskTracker.ExecutePostTaskAsync(endpoint, editContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public TaskPlainModel RemoveUsers(IEnumerable<UserNodeIdentity> users)
        {
            string endpoint = $"/api/v1/users/removeUsers";

            // Every user identity is posted in a single request, so one task covers removing them
            // all.
            return _taskTracker.ExecutePostTaskAsync(endpoint, users, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public TaskPlainModel EditUserAccess(UserAccessEditContext editContext)
        {
            string endpoint = $"/api/v1/users/access/changeUserAccess";

            // Access changes use the same one-minute blocking pattern as the other user
            // operations.
            return _taskTracker.ExecutePostTaskAsync(endpoint, editContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }

        public Task<IEnumerable<AccessRole>> GetRoles(string nodeId)
        {
            string endpoint = $"/api/v1/users/access/roles?nodeId={nodeId}";

            // Deserializes a bare enumerable rather than a CollectionContainer, and no
            // empty-sequence fallback is applied.
            return _remoteHostClient.ExecuteGetCommandAsync<IEnumerable<AccessRole>>(endpoint, _fastOperationRequestTimeoutMs);
        }

        public TaskPlainModel AssignUserToVolume(AssignUserToVolumeParams assignContext)
        {
            string endpoint = $"/api/v1/volumes/assignUser";

            // A PUT through the tracker, blocking for up to one minute.
            return _taskTracker.ExecutePutTask(endpoint, assignContext, _slowOperationRequestTimeoutMs).GetAwaiter().GetResult();
        }


        public JoinPartnerToken GetJoinToken(string partnerId)
        {
            string endpoint = $"/api/v1/storage/nodes/joinPartnerToken";
            // Only partnerId is filled in. The token comes back from a synchronous POST.
            var partnerCredentials = new GetJoinPartnerToken
            {
                partnerId = partnerId,
            };
            return _remoteHostClient.ExecutePostCommand<JoinPartnerToken>(endpoint, partnerCredentials, _fastOperationRequestTimeoutMs);
        }

        public TaskPlainModel AddStorageAppliance(ApplianceCredentials credentials)
        {
            string endpoint = $"/api/v1/managedAppliances";

            // Registers another appliance through a tracked task. A null task from the tracker
            // yields null.
            return _taskTracker.ExecutePostTaskAsync(endpoint, credentials, _slowOperationRequestTimeoutMs)?.GetAwaiter().GetResult();
        }

        public TaskPlainModel EditStorageVolume(EditVolumeParams editVolumeParams)
        {
            string endpoint = $"/api/v1/volumes";

            // No timeout is passed, so the tracker's own default applies.
            return _taskTracker.ExecutePutTask(endpoint, editVolumeParams)?.GetAwaiter().GetResult();
        }

        public TaskPlainModel ChangeAccessRights(ChangeAccessRightsParamsModel changeAccessRightsParams)
        {
            string endpoint = $"/api/v1/virtualDisks/accessRights";

            // Also relies on the tracker's default timeout for the access rights change.
            return _taskTracker.ExecutePostTaskAsync(endpoint, changeAccessRightsParams)?.GetAwaiter().GetResult();
        }

        public Task CreateNvmfHaVirtualVolume(HaNvmfVirtualVolumeCreationParams creationParams)
        {
            string endpoint = $"/api/v1/virtualDisks/swhanvmf/create";
            // Uses a literal 360,000 ms, which is six minutes. The task is returned without being
            // awaited.
            var task = _taskTracker.ExecutePostTaskAsync(
                endpoint,
                creationParams,
                360_000);

            return task;
        }

        public Task CreateNvmfHaPartner(NvmfHaDeviceCreationParams haPartner)
        {
            string endpoint = $"/api/v1/virtualDisks/swhanvmf/createPartner";
            // Partner creation reuses the three-minute disk check limit and returns the task
            // unawaited.
            var task = _taskTracker.ExecutePostTaskAsync(
                endpoint,
                haPartner,
                _checkDisksStateTimeoutMs);

            return task;
        }

        public Task RemoveNvmfHaPartnerAsync(NvmfHaPartnerDeletionParams haPartnerDeletionParams)
        {
            string endpoint = $"/api/v1/virtualDisks/swhanvmf/removePartner";
            // Removal mirrors partner creation in endpoint family, timeout and unawaited return.
            var task = _taskTracker.ExecutePostTaskAsync(
                endpoint,
                haPartnerDeletionParams,
                _checkDisksStateTimeoutMs);

            return task;
        }

        public Task PrepareSpdkEnvironment()
        {
            string endpoint = $"/api/v1/virtualDisks/swhanvmf/prepareSpdkEnvironment";
            // Passes only the endpoint and the one-minute limit to the tracker, then returns the
            // task without waiting.
            var task = _taskTracker.ExecutePostTaskAsync(
                endpoint,
                _slowOperationRequestTimeoutMs);

            return task;
        }

        public Task<VSA.InterfaceProvider.Rest.Api.Models.Storage.ValidateNodesResult> ValidateNodesAsync(HaValidateConfigParams validateConfigParams)
        {
            string endpoint = $"/api/v1/virtualdisks/ha/validateNodes";

            // A direct asynchronous POST whose result is the validation outcome itself, not a
            // tracked task.
            return _remoteHostClient.ExecutePostCommandAsync<VSA.InterfaceProvider.Rest.Api.Models.Storage.ValidateNodesResult>(endpoint, validateConfigParams, _slowOperationRequestTimeoutMs);
        }

        /// <summary>
        /// Polls a task by ID until it reaches a terminal state or the 20-second window expires.
        /// </summary>
        private async Task<TaskPlainModel> WaitAsyncCommand(AsyncOperationResult asyncOperationResult)
        {
            _logger.Info("Start waiting for async command completing. [Task ID: '" + asyncOperationResult.TaskId + "']");

            try
            {
                // The source cancels itself after 20 seconds. Disposal at the end of the try block
                // frees its timer.
                using var cancellationTokenSource = new CancellationTokenSource(_asyncCommandTimeoutMs);
                do
                {
                    // Each round makes a blocking GetTask call of up to 7 seconds, so the real
                    // number of rounds can be well below 20,000 / 400 = 50.
                    var task = GetTask(asyncOperationResult.TaskId);
                    // Canceled and Faulted also count as completed, so the model is returned for
                    // those states too and callers must inspect Status themselves.
                    if (IsTaskCompleted(task))
                    {
                        _logger.Info("The async command '" + asyncOperationResult.TaskId + "' was completed.");
                        return task;
                    }
                    // When the token fires during the delay, Task.Delay throws
                    // TaskCanceledException. The handler below turns that into TimeoutException.
                    await Task.Delay(400, cancellationTokenSource.Token);
                } while (!cancellationTokenSource.IsCancellationRequested);
            }
            catch (TaskCanceledException)
            {
                _logger.Debug("Wait async task was canceled.");
            }

            // Reached both through cancellation and through the loop condition, so every path that
            // does not return ends in TimeoutException.
            _logger.Info("The async command '" + asyncOperationResult.TaskId + "' was not completed. Will be thrown a timeout exception.");
            throw new TimeoutException();
        }

        private bool IsTaskCompleted(TaskPlainModel task)
        {
            // The status comparison ignores case. A null task or null Status counts as not
            // completed, so polling continues.
            return task?.Status?.Equals("RanToCompletion", StringComparison.InvariantCultureIgnoreCase) == true
                || task?.Status?.Equals("Canceled", StringComparison.InvariantCultureIgnoreCase) == true
                || task?.Status?.Equals("Faulted", StringComparison.InvariantCultureIgnoreCase) == true;
        }

        private bool IsTaskSuccessfully(TaskPlainModel task)
        {
            // A null model is logged and reported as failure, not thrown.
            if (task == null)
            {
                _logger.Error("Unknown task result. Task model is null.");
                return false;
            }
            // Success needs both the RanToCompletion status and a StatusCode of zero. Status is
            // expected to be non-null once the model is.
            return task.Status.Equals("RanToCompletion", StringComparison.InvariantCultureIgnoreCase) && task.StatusCode == 0;
        }

        private T JsonToObject<T>(JObject json) where T : class
        {
            // For a class type, default(T) is null, so a null JSON object maps to null without
            // calling ToObject.
            if (json == null)
            {
                return default(T);
            }

            return json.ToObject<T>();
        }
    }
}
