/*
 * Implements the storage service client interface on top of the swx server API. Each operation
 * opens a short-lived Server connection through GetServer, makes one or a few remote calls,
 * converts the swx types into Miverel types, and disposes the connection when its using scope
 * ends. The node address and credentials come from the constructor and never change. Disk creation
 * and partner addition instead connect with each storage node's own address and credentials
 * through ExecuteMiverelCommand. Long operations request the long receive timeout, then block on
 * polling tasks that query HA partner or maintenance state once per second for up to ten minutes,
 * and errors are logged through LogErrorMessage and rethrown.
 */
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Exceptions;
using MiveRel.Service.Client.Common.Serialization;
using MiveRel.Service.Client.Common.Types;
using Microsoft.Extensions.Logging;
using swx;
using static swx.swapi;
using CacheMode = MiveRel.Service.Client.Common.Types.CacheMode;
using LicenseFileInfo = MiveRel.Service.Client.Common.Types.LicenseFileInfo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;


namespace MiveRel.Service.Client.SWX
{
    /// <summary>
    /// Keeps no connection open between calls: operations that talk to a node create their own
    /// Server instance, so parallel calls use separate connections except where RemoveStorage and
    /// RemoveDevice take _syncObj.
    /// </summary>
    public class MiveRelSWXClient : IMiveRelServiceClient
    {
        #region Fields

        /// <summary>
        /// Matched with Contains in GetStorageNodeIpAliases to leave out addresses holding this
        /// text anywhere, not only at the start.
        /// </summary>
        private const string IP_ZERO_CONFIG = "169.254.";
        /// <summary>
        /// Also matched as a substring in GetStorageNodeIpAliases, so any address containing it is
        /// left out of the alias list.
        /// </summary>
        private const string IP_LOCALHOST = "127.0.0.1";
        /// <summary>
        /// Megabytes to bytes (1024 × 1024); for example, a 256 MB cache becomes 268435456 bytes.
        /// </summary>
        private const long BytesInMb = 1048576;
        /// <summary>
        /// Kept for the client's whole lifetime and passed to GetServer on every call, because each
        /// operation opens a new connection.
        /// </summary>
        private string _password;
        /// <summary>
        /// The timeout fields are in seconds; GetServer multiplies them by 1000 before giving them
        /// to Server.
        /// </summary>
        private uint _sendTimeoutInSec;
        private uint _receiveTimeoutInSec;
        /// <summary>
        /// Replaces _receiveTimeoutInSec as the receive timeout only when GetServer is called with
        /// longOperation set to true.
        /// </summary>
        private uint _longRunningOperationTimeoutInSec;

        #endregion

        #region Properties

        /// <summary>
        /// Ip, Port and Login name the node this client uses by default; node-specific creation
        /// paths use the address of each MiverelStorageNode instead.
        /// </summary>
        public string Ip { get; }
        public int Port { get; }
        public string Login { get; }

        #endregion

        #region Fields

        /// <summary>
        /// Comes from settings and is used without null checks everywhere, so a null logger makes
        /// the first log call throw.
        /// </summary>
        private ILogger _logger = null;

        /// <summary>
        /// Lock taken by RemoveStorage and RemoveDevice, so two removals through the same client
        /// instance run one after the other.
        /// </summary>
        private readonly object _syncObj = new object();

        /// <summary>
        /// Partner predicate that is true only when the partner reports both the sync and the
        /// heartbeat channel flags.
        /// </summary>
        private readonly Func<HaPartner, bool> validateHbChannel = (partner) => partner.syncChannel && partner.hbChannel;

        /// <summary>
        /// Predicate handed to WaitChannels: a partner counts as ready as soon as its sync channel
        /// flag is set, whatever its heartbeat state.
        /// </summary>
        private readonly Func<HaPartner, bool> validateSyncChannel = (partner) => partner.syncChannel;
        #endregion

        #region .ctor
        /// <summary>
        /// Only copies settings; nothing connects here, so a wrong address or wrong credentials
        /// show up at the first operation.
        /// </summary>
        public MiveRelSWXClient(IMiveRelClientSettings settings)
        {
            Ip = settings.Ip;
            Port = settings.Port;
            Login = settings.Login;

            _password = settings.Password;
            _logger = settings.Logger;
            _sendTimeoutInSec = settings.SendTimeoutInSec;
            _receiveTimeoutInSec = settings.ReceiveTimeoutInSec;
            _longRunningOperationTimeoutInSec = settings.LongRunningOperationTimeoutInSec;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Every read of this property runs GetChaps and so opens and closes a new connection.
        /// </summary>
        public IEnumerable<MiverelChap> Chaps => GetChaps();

        /// <summary>
        /// The empty-string defaults for the peer name and secret are passed to server.AddChap
        /// unchanged.
        /// </summary>
        public void AddChap(string target, string nameLocal, string secretLocal, string namePeer = "", string secretPeer = "")
        {
            using var server = GetServer(Ip, Port, Login, _password);
            server.AddChap(target, nameLocal, secretLocal, namePeer, secretPeer);
        }

        public void RemoveChap(string id)
        {    
            using var server = GetServer(Ip, Port, Login, _password);
            server.RemoveChap(id);            
        }

        /// <summary>
        /// The CHAP type is mapped by GetSwxChapAuthType, so any value other than Bidirectional or
        /// Unidirectional is sent as atDenied.
        /// </summary>
        public void SetHaAuthParams(string device, string partner, MiverelAuthTypeChap chapAuthType, string nameLocal = "", string secretLocal = "", string namePeer = "", string secretPeer = "")
        {
            using var server = GetServer(Ip, Port, Login, _password);
            server.SetHaAuthParams(device, partner, GetSwxChapAuthType(chapAuthType), nameLocal, secretLocal, namePeer, secretPeer);
        }

        /// <summary>
        /// Returns the list built by GetMiverelTargets; LogResults logs the elapsed time and, at
        /// Trace, the result as JSON.
        /// </summary>
        public IEnumerable<MiverelTarget> GetTargets()
        {
            try
            {
                _logger.LogDebug("Get targets...");
                // TickCount is in milliseconds; LogResults subtracts this start value from the
                // current count to get the duration.
                var startDate = Environment.TickCount;

                var result = GetMiverelTargets();

                LogResults(result, startDate, nameof(GetTargets));
                return result;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetTargets));
                throw;
            }
        }

        /// <summary>
        /// Uses the GetSwDevices overload that owns its connection; a failure while reading devices
        /// there yields an empty list rather than an exception.
        /// </summary>
        public IEnumerable<MiverelDevice> GetDevices()
        {
            try
            {
                _logger.LogDebug("Get devices...");
                var startDate = Environment.TickCount;

                var result = GetSwDevices();

                LogResults(result, startDate, nameof(GetDevices));
                return result;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetDevices));
                throw;
            }
        }

        /// <summary>
        /// Builds a storage info object with only Targets filled in, taken from one
        /// GetMiverelTargets call.
        /// </summary>
        public MiverelStorageInfo GetStorageInfo()
        {
            try
            {
                _logger.LogDebug("Get storage info ...");
                _logger.LogDebug("Environment.TickCount ...");

                int startDate = Environment.TickCount;

                _logger.LogDebug($"Environment.TickCount {startDate}");
                _logger.LogDebug("GetMiverelTargets running");

                var miverelTargets = GetMiverelTargets();

                _logger.LogDebug("GetMiverelTargets finished");

                var result = new MiverelStorageInfo()
                {
                    Targets = miverelTargets
                };

                LogResults(result, startDate, nameof(GetStorageInfo));

                _logger.LogDebug("Get storage info finished");

                return result;
            }
            catch(Exception ex)
            {
                // The message is logged here, and LogErrorMessage logs it again with any inner
                // exception and the stack trace.
                _logger.LogError("GetStorageInfo : " + ex.Message);
                LogErrorMessage(ex, nameof(GetStorageInfo));
                throw;
            }
        }

        /// <summary>
        /// Reads license and version data from the node. When no license is installed, every
        /// license field falls back to false, 0 or null through null-conditional access, and
        /// LicenseNotInstalled is true.
        /// </summary>
        public MiverelStorageNodeLicense GetStorageNodeLicenseInfo()
        {
            try
            {
                _logger.LogDebug("Get storage node license info...");
                var startDate = Environment.TickCount;

                // MaxStorageCapacityBytes multiplies the nullable MB value by BytesInMb, so 2048
                // MB gives 2147483648 bytes; with no license the product is null and ?? yields 0.
                // LicenseType is a cast of the raw type number, defaulting to 0. ProductName reads
                // VersionInfo with no null guard. Plugin lists are joined with single spaces.
                // UserName and Organization both take the org value.
                MiverelStorageNodeLicense result = null;
                // Without braces this using covers only the next statement, the assignment, so the
                // connection is disposed as soon as the initializer finishes and before LogResults
                // runs.
                using (var server = GetServer(Ip, Port, Login, _password))
                                  
                result = new MiverelStorageNodeLicense()
                {
                    LicenseNotInstalled = server.License == null,
                    LicenseFree = server.License?.free ?? false,
                    LicenseTrial = server.License?.trial ?? false,
                    ActiveLicenseCount = server.License?.activeCount ?? 0,
                    LicenseID = (int?)server.License?.id ?? 0,
                    LicenseType = (LicenseTypeEnum)(server.License?.type ?? 0),
                    LicenseTypeNumber = (int?)server.License?.type ?? 0,
                    LicensedPlugins = CollectionHelper.IEnumerableToString(server.License?.plugins, " "),
                    MachineID = server.License?.machineId,
                    MaxStorageCapacityBytes = (long?)server.License?.maxStorageMB * BytesInMb ?? 0,
                    ProductName = $"v{server.VersionInfo.version} (Build {server.VersionInfo.build})",
                    Organization = server.License?.org,
                    ServersPerLicense = server.License?.servers ?? 0,
                    UnlimitedPlugins = CollectionHelper.IEnumerableToString(server.License?.pluginsUnlim, " "),
                    UserName = server.License?.org,
                    ExpirationDate = ConvertExpirationDate(server.License?.expDate),
                    SpdkNvmfAllowed = server.License?.webSpdkNvmf ?? false,
                    Flags = new LicenseFlags()
                    {
                        BackupRepoAllowed = server.License?.webBackuprepoAllowed ?? false,
                        FileServicesAllowed = server.License?.webFilesharesAllowed ?? false,
                        SpdkNvmfAllowed = server.License?.webSpdkNvmf ?? false,
                        SwVsanfAllowed = server.License?.webSwVsan ?? false,
                        VcenterPluginAllowed = server.License?.webVcenterpluginAllowed ?? false
                    }
                };

                // The connection is already closed at this point; LogResults only serializes the
                // object that was built.
                LogResults(result, startDate, nameof(GetStorageNodeLicenseInfo));

                return result;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetStorageNodeLicenseInfo));
                throw;
            }
        }

        /// <summary>
        /// Any value not listed maps to default(HaSyncType), the enum's zero value.
        /// </summary>
        private static swapi.HaSyncType ConvertSyncType(MiverelHaSyncType syncType)
        {
            return syncType switch
            {
                MiverelHaSyncType.FFU => swapi.HaSyncType.FFU,
                MiverelHaSyncType.Full => swapi.HaSyncType.Full,
                MiverelHaSyncType.MarkSynchronized => swapi.HaSyncType.MarkSynchronized,
                MiverelHaSyncType.None => swapi.HaSyncType.None,
                MiverelHaSyncType.PrimaryTakeover => swapi.HaSyncType.PrimaryTakeover,
                MiverelHaSyncType.ReverseFullAll => swapi.HaSyncType.ReverseFullAll,
                MiverelHaSyncType.ReverseFullEmpty => swapi.HaSyncType.ReverseFullEmpty,
                _ => default(swapi.HaSyncType),
            };
        }

        /// <summary>
        /// The caller's delegate is wrapped in ProgressProc and handed to the server, which invokes
        /// it while the sync runs; the method returns when server.SyncHaDevice returns.
        /// </summary>
        public void SyncHaDevice(string device, MiverelHaSyncType syncType, string source, IMiveRelServiceClient.Progress progress)
        {
            try
            {
                using var server = GetServer(Ip, Port, Login, _password);

                ProgressProc progressProc = new ProgressProc(progress);
                server.SyncHaDevice(device, ConvertSyncType(syncType), source, progressProc);
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(SyncHaDevice));
                throw;
            }
        }

        public void SetSyncPriority(string device, int syncShareInPercentage)
        {
            try
            {                                
                using var server = GetServer(Ip, Port, Login, _password);

                // The percentage is converted to uint before it is sent to the server.
                server.SetSyncPriority(device, (uint)syncShareInPercentage);
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(SetSyncPriority));
                throw;
            }
        }

        /// <summary>
        /// Resizes with the long receive timeout, then blocks until every non-witness partner
        /// reports Synchronized or ten minutes pass. It returns true in both cases and throws only
        /// on errors.
        /// </summary>
        public bool ExtendSizeDisk(long newDiskSize, MiverelDeviceIdentity deviceIdentity)
        {
            try
            {
                _logger.LogDebug($"Extend size ({newDiskSize}) of the device (serial id: {deviceIdentity.DeviceSerial})...");
                var startDate = Environment.TickCount;

                using var miverelServer = GetServer(Ip, Port, Login, _password, true);

                // The requested size is cast from long to ulong for the server call.
                miverelServer.ResizeDevice(deviceIdentity.DeviceName, (ulong)newDiskSize);

                // Finds the device by exact, case-sensitive name on the same connection, so the
                // wait below can poll its partners.
                var device = miverelServer.Devices.FirstOrDefault(p => p.name.Equals(deviceIdentity.DeviceName));

                _logger.LogInformation($"Start waiting for partner node synchronization for device '{device.name}'.");

                // Wait syncronization
                var waitPartnerSynchronizedTask = WaitSynchronizedPartners(miverelServer, device, true);

                // Blocks the calling thread. An exception inside the polling task reaches the
                // outer catch wrapped in an AggregateException.
                waitPartnerSynchronizedTask.Wait();

                // IsCanceled is true only if the task was cancelled through its token. A
                // ten-minute timeout inside the polling loop only logs a warning and ends the task
                // normally.
                _logger.LogInformation($"Waiting for partner node synchronization for device '{device.name}' was completed. [Successfully: {!waitPartnerSynchronizedTask.IsCanceled}]");

                LogResults(true, startDate, "ExtendSizeDisk");
                return true;
            }
            catch (Exception e)
            {
                LogErrorMessage(e, nameof(ExtendSizeDisk));
                throw;
            }
        }

        /// <summary>
        /// Same steps as ExtendSizeDisk. Both methods call ResizeDevice with the new size, so the
        /// server decides whether the device grows or shrinks.
        /// </summary>
        public bool ShrinkSizeDisk(long newDiskSize, MiverelDeviceIdentity deviceIdentity)
        {
            try
            {
                _logger.LogDebug($"Shrink size ({newDiskSize}) of the device (serial id: {deviceIdentity.DeviceSerial})...");
                var startDate = Environment.TickCount;

                using var miverelServer = GetServer(Ip, Port, Login, _password, true);

                miverelServer.ResizeDevice(deviceIdentity.DeviceName, (ulong)newDiskSize);
                var device = miverelServer.Devices.FirstOrDefault(p => p.name.Equals(deviceIdentity.DeviceName));

                _logger.LogInformation($"Start waiting for partner node synchronization for device '{device.name}'.");

                // Wait syncronization
                var waitPartnerSynchronizedTask = WaitSynchronizedPartners(miverelServer, device, true);

                waitPartnerSynchronizedTask.Wait();

                _logger.LogInformation($"Waiting for partner node synchronization for device '{device.name}' was completed. [Successfully: {!waitPartnerSynchronizedTask.IsCanceled}]");

                LogResults(true, startDate, "ShrinkSizeDisk");
                return true;
            }
            catch (Exception e)
            {
                LogErrorMessage(e, nameof(ShrinkSizeDisk));
                throw;
            }
        }

        /// <summary>
        /// Removes every target whose alias matches targetAlias ignoring case, together with its
        /// device. Returns false, changing nothing, when no alias matches exactly.
        /// </summary>
        public bool RemoveStorage(string targetAlias, bool removeDataFromDisk)
        {
            // The start time is taken before the lock, so the logged duration includes any time
            // spent waiting for the lock.
            var startDate = Environment.TickCount;
            try
            {
                // The lock is held for the whole removal, remote calls included; RemoveDevice
                // waits on the same lock.
                lock (_syncObj)
                {
                    _logger.LogDebug($"Remove target {targetAlias} (remove data from disk: {removeDataFromDisk})...");

                    // The target list is read over one connection; each removal below opens
                    // another connection with the long timeout.
                    var miverelTargets = GetMiverelTargets();
                    // The existence check uses case-sensitive Equals, while the loop matches
                    // ignoring case. An alias that differs only in case therefore returns false
                    // here.
                    if (!miverelTargets.Any(s => s.Alias.Equals(targetAlias)))
                    {
                        _logger.LogInformation($"{nameof(MiveRelSWXClient)}::{nameof(RemoveStorage)} method failed. Target with name '{targetAlias}' not found");
                        return false;
                    }
                    foreach (var target in miverelTargets)
                    {
                        if (target.Alias.Equals(targetAlias, StringComparison.CurrentCultureIgnoreCase))
                        {
                            var device = target.Device;
                            // A new long-timeout connection is opened for each matching target and
                            // disposed at the end of that loop pass.
                            using var miverelServer = GetServer(Ip, Port, Login, _password, true);

                            try
                            {
                                _logger.LogInformation($"{nameof(MiveRelSWXClient)}::{nameof(RemoveStorage)}: Target with name '{target.Name}' removing ...");

                                // Remove target
                                miverelServer.RemoveTarget(target.Name);
                            }
                            catch (Exception e1)
                            {
                                // A RemoveTarget failure is logged under a combined name and
                                // rethrown, and the outer catch logs it a second time.
                                LogErrorMessage(e1, nameof(RemoveStorage) + "." + nameof(miverelServer.RemoveTarget));
                                throw;
                            }
                            // This check runs after the target has already been removed, so a
                            // target without a device ends with the target gone and an exception
                            // thrown.
                            if (device == null)
                            {
                                _logger.LogError("The target '" + target?.Name + "' does not have a device");
                                throw new Exception("The target '" + target?.Name + "' does not have a device");
                            }

                            // The device is removed only after its target; removeDataFromDisk is
                            // passed as the second argument to RemoveDevice.
                            _logger.LogInformation($"{nameof(MiveRelSWXClient)}::{nameof(RemoveStorage)}: Device with name '{device.Name}' removing ...");

                            // Remove device
                            miverelServer.RemoveDevice(device.Name, removeDataFromDisk);
                        }
                    }

                    // A string result is logged as is rather than serialized to JSON.
                    LogResults("success", startDate, nameof(RemoveStorage));
                    return true;
                }
            }
            catch (Exception e)
            {
                LogErrorMessage(e, nameof(RemoveStorage));
                throw;
            }
        }

        /// <summary>
        /// Removes one device by name under _syncObj. Connection errors from GetServer occur
        /// outside the try, so they propagate without being logged here.
        /// </summary>
        public bool RemoveDevice(string deviceName, bool completely = true)
        {
            var startDate = Environment.TickCount;

            lock (_syncObj)
            {
                _logger.LogDebug("Remove device " + deviceName);

                using var miverelServer = GetServer(Ip, Port, Login, _password, true);

                try
                {
                    // Exact, case-sensitive name match against the node's current device list.
                    var device = miverelServer.Devices.FirstOrDefault(p => p.name.Equals(deviceName));
                    if (device == null)
                    {
                        _logger.LogInformation($"{nameof(MiveRelSWXClient)}::{nameof(RemoveDevice)} method failed. Device '" + deviceName + "' not found");
                        // A missing device is reported by the false return value, not by an
                        // exception, and nothing is sent to the server.
                        return false;
                    }
                    _logger.LogInformation($"{nameof(MiveRelSWXClient)}::{nameof(RemoveDevice)}: Removing ...");

                    // remove device
                    miverelServer.RemoveDevice(deviceName, completely);
                }
                catch (Exception e1)
                {
                    LogErrorMessage(e1, nameof(RemoveDevice) + " " + nameof(miverelServer.RemoveDevice));
                    throw;
                }
                // Reached only when RemoveDevice returned without throwing.
                LogResults("success", startDate, nameof(RemoveDevice));
                return true;
            }
        }

        /// <summary>
        /// Builds one MiverelHaPartner for each partner the server reports. There is no try or
        /// catch here, so connection and call errors propagate without logging.
        /// </summary>
        public MiverelHaPartner[] GetHaPartners(string deviceName)
        {
            var getHAPartnersResponse = new List<MiverelHaPartner>();

            using (var miverelServer = GetServer(Ip, Port, Login, _password))
            {
                HaPartner[] fullInfo = miverelServer.GetHaPartners(deviceName);

                // A device with no partners returns an empty array without building anything.
                if (fullInfo.Length == 0) return Array.Empty<MiverelHaPartner>();

                foreach (var partner in fullInfo)
                {
                    // Priority, sync percent and sync status arrive as server enum or integer
                    // values and are cast to int.
                    var haPartner = new MiverelHaPartner()
                    {
                        Target = partner.target,
                        Priority = (int)partner.priority,
                        SyncInterfaces = new List<MiverelInterface>(),
                        HeartbeatInterfaces = new List<MiverelInterface>(),
                        HaNodeType = partner.type,
                        SyncPercent = (int)partner.syncPercent,
                        SyncStatus = (int)partner.syncStatus
                    };
                    // Each channel address is built as a dotted string from its four byte fields
                    // b1 to b4. IsDown is the inverse of the channel's valid flag, and every
                    // interface records its partner's target.
                    haPartner.HeartbeatInterfaces.AddRange(
                        partner.hbChannels?.Select(x => new MiverelInterface
                        {
                            Ip = $"{x.ip.b1}.{x.ip.b2}.{x.ip.b3}.{x.ip.b4}",
                            Port = (int)x.port,
                            Type = SyncInterfaceType.Heartbeat,
                            IsDown = !x.valid,
                            Target = partner.target
                        }));


                    // Same shape as the heartbeat list, but typed as Synchronization.
                    haPartner.SyncInterfaces.AddRange(partner.syncChannels?.Select(x => new MiverelInterface
                    {
                        Ip = $"{x.ip.b1}.{x.ip.b2}.{x.ip.b3}.{x.ip.b4}",
                        Port = (int)x.port,
                        Type = SyncInterfaceType.Synchronization,
                        IsDown = !x.valid,
                        Target = partner.target
                    }));


                    getHAPartnersResponse.Add(haPartner);
                }
            }

            // Partners appear in the order the server returned them.
            return getHAPartnersResponse.ToArray();
        }

        /// <summary>
        /// A blank device name throws ArgumentException before any connection is made. The catch
        /// logs only at Debug, not through LogErrorMessage.
        /// </summary>
        public void SwitchMaintenanceMode(string device, bool state, bool force)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(device)) throw new ArgumentException($"'{nameof(device)}' cannot be null or whitespace.", nameof(device));
                using var miverelServer = GetServer(Ip, Port, Login, _password);

                ulong idCmd;

                // The server returns a command id. A nonzero id means a command whose completion
                // has to be polled; zero means there is nothing to wait for.
                miverelServer.SwitchMaintenanceMode(device, state, force, out idCmd);
                if (idCmd != 0)
                {
                    // Blocks for up to ten minutes polling IsCompletedSwitchMaintenanceMode on the
                    // same connection, which stays open until the using scope ends after the wait.
                    WaitMaintenanceState(miverelServer, device, idCmd).Wait();
                }
            }
            catch (Exception e1)
            {
                _logger.LogDebug($"Switch ha to maintenance mode, exception: {e1.Message}");
                throw;
            }
        }

        /// <summary>
        /// Null arguments throw before any connection is made; every exception is logged at Debug
        /// and rethrown.
        /// </summary>
        public void RemoveHaPartner(string deviceName, string[] targetNames, bool removeData = false)
        {
            try
            {
                if (deviceName == null) throw new ArgumentNullException(nameof(deviceName));
                if (targetNames == null) throw new ArgumentNullException(nameof(targetNames)); 

                using var miverelServer = GetServer(Ip, Port, Login, _password, true);

                miverelServer.RemoveHaPartners(deviceName, targetNames, removeData);
            }
            catch (Exception e1)
            {
                _logger.LogDebug($"Remove HA partner, exception: {e1.Message}");
                throw;
            }
        }

        /// <summary>
        /// Maps the node's network interfaces to ActiveSyncInterface. The interface array is
        /// fetched once; the Select is lazy, so it runs again each time the result is enumerated,
        /// including once inside LogResults.
        /// </summary>
        public IEnumerable<ActiveSyncInterface> GetMiverelNodeInterfaces()
        {
            var startDate = Environment.TickCount;
            _logger.LogDebug($"Get active interfaces of the storage node... [Ip = '{Ip}', Port = '{Port}'']");
            try
            {
                NetInterface[] interfaces;
                using var miverelServer = GetServer(Ip, Port, Login, _password);
                interfaces = miverelServer.NetInterfaces;
                var result = interfaces.Select(p => new ActiveSyncInterface()
                {
                    IpAddress = p.ip,
                    Port = (int)p.port,
                    MacAddress = p.mac,
                    SubnetMask = p.mask
                });

                LogResults(result, startDate, nameof(GetMiverelNodeInterfaces));
                return result;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetMiverelNodeInterfaces));
                throw;
            }
        }

        /// <summary>
        /// Chooses the layout by node count. One node gives a plain image-file device with its own
        /// target. Two or three give an HA device on the node with the lowest Priority value, with
        /// the other nodes as partners. Any other count, zero included, throws
        /// NotImplementedException.
        /// </summary>
        public MiverelDeviceInfo AddDiskDevice(string diskName, string path, decimal diskSizeBytes, IEnumerable<MiverelStorageNodeParam> targetStorageNodes, CacheMode cacheMode, decimal cacheSizeMb, BlockSize blockSize = BlockSize._512)
        {
            // Converts megabytes to bytes, so 128 MB becomes 134217728 bytes; decimal keeps a
            // fractional MB until the create methods cast to ulong.
            decimal cacheSizeBytes = cacheSizeMb * BytesInMb;

            _logger.LogDebug($"Create disk '{diskName}', path: '{path}', Size: {diskSizeBytes}, blockSize: '{blockSize}', " +
                $"cacheMode: '{cacheMode}', cacheSizeMb: {cacheSizeMb}, partnersCount: {targetStorageNodes.Count()}");

            // targetStorageNodes is enumerated again here and in First or OrderBy, so a lazy
            // sequence is evaluated each time.
            var storageNodesCount = targetStorageNodes.Count();
            if (storageNodesCount == 1)
            {
                MiverelStorageNodeParam storageNode = targetStorageNodes.First();
                // Connects to the chosen node with that node's Ip, Port, Login and Password rather
                // than this client's, using the long timeout. Errors other than timeouts come back
                // as MiveRelClientException.
                MiverelDeviceInfo result = ExecuteMiverelCommand(storageNode, (miverelServer) => CreateSimpleDisk(miverelServer, diskName, path, diskSizeBytes, storageNode, cacheMode, cacheSizeBytes, blockSize));
                return result;
            }
            else if (storageNodesCount == 2 || storageNodesCount == 3)
            {
                // OrderBy is stable, so nodes with equal Priority keep their input order, and the
                // first of them becomes the main node.
                var orderedNodes = OrderNodesByPriority(targetStorageNodes);

                var mainNode = orderedNodes.First();
                // The partners are the remaining one or two nodes in priority order.
                var partnersNodes = orderedNodes.Skip(1).ToArray();
                MiverelDeviceInfo result = ExecuteMiverelCommand(mainNode, (miverelServer) => CreateHaDisk(miverelServer, diskName, diskSizeBytes, mainNode, partnersNodes, cacheMode, cacheSizeBytes, blockSize));

                return result;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports capacity as the storage pool disk plus every other disk that holds target device
        /// files, along with the node's available RAM as cache capacity.
        /// </summary>
        public NodeSpaceInfo GetMiverelNodeFreeSpace()
        {
            _logger.LogDebug("Get node free space...");

            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    // GetServer as shown either returns a new Server or throws, so the fallback
                    // exception below is reached only if that changes.
                    if (miverelServer != null)
                    {
                        try
                        {
                            // Total and free bytes of the disk under the storage pool path, cast
                            // to long below.
                            var res = miverelServer.GetDiskSize(miverelServer.StoragePool);
                            var ramAvailMB = miverelServer.SystemInfo.ramAvailMB;

                            // The Default fields copy the pool-only numbers. GetOtherDisksInfo
                            // later grows only Size and SizeRemaining, so the Default values keep
                            // describing the pool's own disk.
                            var storagePool = new MiverelStoragePool()
                            {
                                Size = (long)res.total,
                                SizeRemaining = (long)res.free,
                                StoragePoolPath = miverelServer.StoragePool,
                                DefaultDiskSize = (long)res.total,
                                DefaultDiskSizeRemaining = (long)res.free,
                            };
                            try
                            {
                                // A failure to read the host name is only logged, and HostName
                                // stays unset.
                                storagePool.HostName = miverelServer.HostName;
                            }
                            catch (Exception e1)
                            {
                                _logger.LogError("Get HostName error: '" + e1.Message + "'");
                            }
                            // GetOtherDisksInfo calls GetTargets, which opens a second connection
                            // while this one is still open.
                            storagePool = GetOtherDisksInfo(miverelServer, storagePool);

                            var result = new NodeSpaceInfo()
                            {
                                AvailableCacheSizeMb0 = (decimal)ramAvailMB,
                                StoragePool = storagePool
                            };

                            return result;
                        }
                        catch (Exception e)
                        {
                            // Logged as a warning and rethrown; the outer catch then logs it
                            // again.
                            _logger.LogDebug(e.Message ?? "");
                            _logger.LogWarning("Devices not found");
                            throw;
                        }
                    }
                    throw new Exception("Connection to MiveRel server unknown error.");
                }
            }
            catch (TimeoutException e)
            {
                // GetServer converts every connection failure other than rejected credentials into
                // TimeoutException, so this branch covers those failures as well.
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetMiverelNodeFreeSpace));
                throw;
            }
        }

        /// <summary>
        /// Returns the node's addresses except those containing IP_LOCALHOST or IP_ZERO_CONFIG. As
        /// in GetMiverelNodeInterfaces, the Where and Select run lazily over the fetched array.
        /// </summary>
        public IEnumerable<IpAliaseInfo> GetStorageNodeIpAliases()
        {
            var startDate = Environment.TickCount;

            _logger.LogDebug($"Get storage node Ip aliases... [Ip = '{Ip}', Port = '{Port}']");
            try
            {
                NetInterface[] interfaces;
                using var miverelServer = GetServer(Ip, Port, Login, _password);
                interfaces = miverelServer.NetInterfaces;
                var result = interfaces.Where(x => !x.ip.Contains(IP_LOCALHOST) && !x.ip.Contains(IP_ZERO_CONFIG))
                                       .Select(x => new IpAliaseInfo
                                       {
                                           IpAddress = x.ip
                                       });

                LogResults(result, startDate, nameof(GetStorageNodeIpAliases));
                return result;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetStorageNodeIpAliases));
                throw;
            }
        }

        /// <summary>
        /// The server reads the license from filePath. Returns true on success; failures are logged
        /// and rethrown, so it never returns false.
        /// </summary>
        public bool SetLicense(string filePath)
        {
            var startDate = Environment.TickCount;
            _logger.LogDebug($"Set license for storage node [Ip = '{Ip}', Port = '{Port}'] from file '{filePath}'");
            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    miverelServer.SetLicense(filePath);
                    LogResults("success", startDate, nameof(SetLicense));
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(SetLicense));
                throw;
            }
        }

        /// <summary>
        /// Same pattern as SetLicense: true on success, otherwise the exception propagates after
        /// logging.
        /// </summary>
        public bool RemoveLicense()
        {
            var startDate = Environment.TickCount;
            _logger.LogDebug($"Remove license from storage node [Ip = '{Ip}', Port = '{Port}']");
            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    miverelServer.RemoveLicense();
                    LogResults("success", startDate, nameof(RemoveLicense));
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(RemoveLicense));
                throw;
            }
        }

        /// <summary>
        /// Reads and verifies a license file through the static API, without connecting to a node.
        /// A nonzero status makes CheckError throw with the API's last error message. Returns null
        /// when the file has no "LicenseType" flag.
        /// </summary>
        public LicenseFileInfo GetLicenseFileInfo(string filePath)
        {
            var startDate = Environment.TickCount;
            _logger.LogDebug($"Verify license file '{filePath}'");
            try
            {
                var verify = true;

                // verify is true, so the API also checks the file while reading it.
                int status = swx.swapi.ReadLicenseFile(filePath, verify, out var infoLicenseFile);
                
                CheckError(status);

                // Success is logged before the flag check, so a null return is also logged as
                // success.
                LogResults("success", startDate, nameof(GetLicenseFileInfo));

                if (infoLicenseFile.flags.ContainsKey("LicenseType"))
                {
                    return new LicenseFileInfo()
                    {
                        LicenseType = infoLicenseFile.flags["LicenseType"],
                        ExpirationDate = infoLicenseFile.expirationDate
                    };
                }
                _logger.LogError($"{nameof(GetLicenseFileInfo)}: License file '{filePath}' dosn't contain flag 'LicenseType'");
                return null;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(GetLicenseFileInfo));
                throw;
            }
        }

        public bool RemoveDeviceFolders(Dictionary<MiverelStorageNode, string> storageNodes, string targetAlias)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the pool path, then reads it back and returns what the server reports, which may
        /// differ from the requested string.
        /// </summary>
        public string SetStoragePoolPath(string storagePoolPath)
        {
            _logger.LogDebug($"Set storage pool path for '{Ip}' to '{storagePoolPath}' ...");
            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    if (miverelServer != null)
                    {
                        try
                        {
                            // The setter call and the read-back share the same connection.
                            miverelServer.StoragePool = storagePoolPath;
                            return miverelServer.StoragePool;
                        }
                        catch (Exception e)
                        {
                            _logger.LogDebug(e.Message ?? "");
                            _logger.LogError("Storage pool path not set");
                            throw;
                        }

                    }
                    // Reached only if GetServer returned null.
                    throw new Exception("Connection to MiveRel server unknown error.");
                }

            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(SetStoragePoolPath));
                throw;
            }
        }

        /// <summary>
        /// Appends a deny rule for one initiator on one target, then drops that initiator's current
        /// connection to the target.
        /// </summary>
        public void AddDenyACL(string target, string source)
        {
            try
            {
                _logger.LogDebug($"AddDenyACL: [target: {target}, source: {source}]");
                using var server = GetServer(Ip, Port, Login, _password);
                // The rule's sequence number is the current count of iSCSI ACL records; with three
                // records, the new one gets 3.
                int seq = server.ACLRecordsIscsi.Length;
                string[] sources = new string[] { source };
                // An empty destination list is sent; the rule is limited by its source and its
                // target.
                string[] destinations = Array.Empty<string>();
                string[] targets = new string[] { target };
                server.AddAclRecord("Ban initiator", 
                                     sources, 
                                     destinations, 
                                     AclScope.aclTarget, 
                                     AclAction.aclDeny, 
                                     seq, 
                                     targets);
                // The initiator is disconnected only after the rule is stored, so a failed
                // AddAclRecord leaves its session alone.
                server.DisconnectInitiator(target, source);
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(AddDenyACL));
                throw;
            }
        }

        public void RemoveACL(string id)
        {
            try
            {
                _logger.LogDebug($"RemoveACL: [id: {id}]");
                using var server = GetServer(Ip, Port, Login, _password);
                
                // Records are removed by id within target scope only.
                server.RemoveAclRecord(id, AclScope.aclTarget);
             
            }
            catch(Exception ex)
            {
                LogErrorMessage(ex, nameof(RemoveACL));
                throw;
            }
        }

        /// <summary>
        /// Changes only the action of an existing rule. A missing id throws MiveRelClientException,
        /// which the catch logs and rethrows. The name, sources, destinations and targets are sent
        /// again unchanged.
        /// </summary>
        public void UpdateACL(string id, bool allow)
        {
            try
            {
                _logger.LogDebug($"UpdateACL: [id: {id}, allow: {allow}]");
                using var server = GetServer(Ip, Port, Login, _password);

                var rule = server.ACLRecordsIscsi
                    .Where(r => r.id == id)
                    .FirstOrDefault() ?? throw new MiveRelClientException($"ACL record '{id}' not found.");
                server.UpdateAclRecord(id, AclScope.aclTarget, rule.name, rule.sources, rule.destinations, allow ? AclAction.aclAllow : AclAction.aclDeny, rule.targets);

            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(UpdateACL));
                throw;
            }
        }

        public void MarkSynchronized(string device)
        {
            try
            {
                using var server = GetServer(Ip, Port, Login, _password);

                // Sent as one server call with no local checks on the device name.
                server.MarkSynchronized(device);
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, nameof(MarkSynchronized));
                throw;
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Chaps is read before the connection is disposed; the Select that maps each record runs
        /// lazily when the caller enumerates it.
        /// </summary>
        private IEnumerable<MiverelChap> GetChaps()
        {
            using (var miverelServer = GetServer(Ip, Port, Login, _password))
            {
                return miverelServer.Chaps
                    .Select(x => new MiverelChap(x.id, x.target, x.nameLocal, x.namePeer));
            }
        }

        /// <summary>
        /// Reads devices and targets over one connection. Devices are converted first so that each
        /// target conversion can be paired with its device. A failure while reading devices is
        /// logged at Information and leaves the device list empty, but targets are still built.
        /// </summary>
        private List<MiverelTarget> GetMiverelTargets()
        {
            var miverelDevices = new List<MiverelDevice>();
            var targets = new List<MiverelTarget>();

            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    if (miverelServer != null)
                    {
                        try
                        {
                            var devices = miverelServer.Devices;
                            LogResult(devices, nameof(GetMiverelTargets), logLevel: LogLevel.Trace);

                            // A null device array becomes an empty sequence through ??, and
                            // conversions that return null are dropped.
                            miverelDevices.AddRange(devices?
                                .Select(device => MiverelConvertHelper.GetMiverelDevice(device, Ip))
                                .Where(device => device != null)
                                ?? Array.Empty<MiverelDevice>()
                            );
                        }
                        catch (Exception e)
                        {
                            _logger.LogDebug(e.Message ?? "");
                            _logger.LogInformation("Devices not found");
                        }

                        // Targets is a property read separately for the null check, the log and
                        // the loop, so each access may query the server again.
                        if (miverelServer.Targets != null)
                        {
                            LogResult(miverelServer.Targets, nameof(GetMiverelTargets), logLevel: LogLevel.Trace);
                            foreach (var target in miverelServer.Targets)
                            {
                                // The helper receives the open connection, the converted devices
                                // and this client's Ip; targets it cannot convert come back null
                                // and are skipped.
                                var miverelTarget = MiverelConvertHelper.GetMiverelTarget(miverelServer, target, miverelDevices, Ip);
                                if (miverelTarget != null)
                                {
                                    targets.Add(miverelTarget);
                                }
                            }
                        }
                    }
                }
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetMiverelTargets));
                throw;
            }
            _logger.LogDebug("return target");
            return targets;
        }

        /// <summary>
        /// Same as the device part of GetMiverelTargets but without the ?? fallback. A null array
        /// makes AddRange throw ArgumentNullException; the inner catch handles it, so the result is
        /// an empty list.
        /// </summary>
        private List<MiverelDevice> GetSwDevices()
        {
            var miverelDevices = new List<MiverelDevice>();
            Device[] devices;

            try
            {
                using (var miverelServer = GetServer(Ip, Port, Login, _password))
                {
                    try
                    {
                        devices = miverelServer.Devices;
                        LogResult(devices, nameof(GetSwDevices), logLevel: LogLevel.Trace);

                        miverelDevices.AddRange(devices?
                            .Select(device => MiverelConvertHelper.GetMiverelDevice(device, Ip))
                            .Where(device => device != null)
                        );
                    }
                    catch (Exception e)
                    {
                        _logger.LogDebug(e.Message ?? "");
                        _logger.LogInformation("Unable to get devices info");
                    }
                }
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetSwDevices));
                throw;
            }

            _logger.LogDebug("Device received");
            return miverelDevices;
        }

        /// <summary>
        /// Works on a connection owned by the caller and does not dispose it. The inner catch takes
        /// every exception from reading and converting, so the outer handlers see only failures
        /// raised by its logging calls.
        /// </summary>
        private List<MiverelDevice> GetSwDevices(swx.Server miverelServer)
        {
            var miverelDevices = new List<MiverelDevice>();
            Device[] devices;

            try
            {    
                try
                {
                    devices = miverelServer.Devices;
                    LogResult(devices, nameof(GetSwDevices), logLevel: LogLevel.Trace);

                    miverelDevices.AddRange(devices?
                        .Select(device => MiverelConvertHelper.GetMiverelDevice(device, Ip))
                        .Where(device => device != null)
                    );
                }
                catch (Exception e)
                {
                    _logger.LogDebug(e.Message ?? "");
                    _logger.LogInformation("Unable to get devices info");
                }
                
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetSwDevices));
                throw;
            }

            _logger.LogDebug("Device received");
            return miverelDevices;
        }

        /// <summary>
        /// Writes one Error entry with the message and, when present, the inner exception's text;
        /// the stack trace goes out only at Trace.
        /// </summary>
        private void LogErrorMessage(Exception e, string commandName)
        {
            _logger.LogDebug($"{nameof(LogErrorMessage)} : {commandName}");

            _logger.LogError(e.InnerException != null
                ? $"{nameof(MiveRelSWXClient)}::{commandName} method failed. [Error:'{e.Message}'. Inner exception: {e.InnerException}][TBD]"
                : $"{nameof(MiveRelSWXClient)}::{commandName} method failed. [Error:'{e.Message}'][TBD]");

            _logger.LogTrace(commandName + ", StackTrace: " + e.StackTrace);
        }

        /// <summary>
        /// Elapsed time is the current TickCount minus startTime; for example, a start of 1000 and
        /// a current value of 1350 log 350 ms. Because int arithmetic is unchecked, the difference
        /// stays correct across TickCount wraparound for intervals under about 24.8 days.
        /// </summary>
        private void LogResults(object result, int startTime, string commandName)
        {
            _logger.LogDebug($"{nameof(LogResult)} : {commandName}");

            _logger.LogDebug($"{nameof(MiveRelSWXClient)}::{commandName}: {Environment.TickCount - startTime} ms");

            if (result != null)
            {
                try
                {
                    // Strings are logged as they are; any other result is serialized to JSON. A
                    // serialization exception is logged as an error and never fails the operation.
                    if (result.GetType() != typeof(string))
                    {
                        var jsonString = JsonSerializationHelper.ToJsonNew(result);
                        _logger.LogTrace($"{nameof(MiveRelSWXClient)}::{commandName}:Response value:{Environment.NewLine}{jsonString}");
                    }
                    else
                    {
                        _logger.LogTrace($"{nameof(MiveRelSWXClient)}::{commandName}:Response value:{Environment.NewLine}{result}");
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError($"{nameof(MiveRelSWXClient)}::{commandName}:{nameof(LogResults)} error. Message: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Checks IsEnabled first, so the JSON serialization is skipped entirely when the level is
        /// off; callers pass Trace for raw device and target arrays.
        /// </summary>
        private void LogResult(object result, string commandName, LogLevel logLevel = LogLevel.Information)
        {
            if (_logger.IsEnabled(logLevel))
            {
                _logger.Log(logLevel, $"{nameof(LogResult)} : {commandName}");

                if (result != null)
                {
                    try
                    {
                        // Same string-or-JSON choice as LogResults, but written at the requested
                        // level.
                        if (result.GetType() != typeof(string))
                        {
                            var jsonString = JsonSerializationHelper.ToJsonNew(result);
                            _logger.Log(logLevel, $"{nameof(MiveRelSWXClient)}::{commandName}:Response value:{Environment.NewLine}{jsonString}");
                        }
                        else
                        {
                            _logger.Log(logLevel, $"{nameof(MiveRelSWXClient)}::{commandName}:Response value:{Environment.NewLine}{result}");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError($"{nameof(MiveRelSWXClient)}::{commandName}:{nameof(LogResults)} error. Message: {e.Message}");
                    }
                }
            }
        }

#pragma warning disable CS8632
        /// <summary>
        /// Use-scope destruction
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        /// <exception cref="System.Security.Authentication.InvalidCredentialException"></exception>
        /// <exception cref="TimeoutException"></exception>
        private Server GetServer(string ip, int port, string login, string password, bool longOperation = false)
#pragma warning restore CS8632
        {
            // Empty login or password throws InvalidCredentialException before any network
            // contact. The check sits outside the try, so it is not converted to TimeoutException.
            ValidateCredentials(login, password);

            try
            {
                // Port 0 means the address is used alone; otherwise, port 3261 on host "node1"
                // gives "node1:3261".
                string fullIp = port == 0 ? ip : $"{ip}:{port}";
                // Seconds are converted to milliseconds as uint, so 30 becomes 30000. The
                // long-operation flag changes only the receive timeout; the send timeout stays the
                // same.
                return new Server(fullIp, login, password, _sendTimeoutInSec * 1000, (longOperation ? _longRunningOperationTimeoutInSec : _receiveTimeoutInSec) * 1000);
            }
            catch (Exception e)
            {
                // A rejection carrying this message text becomes InvalidCredentialException. Every
                // other constructor failure becomes TimeoutException, so callers that catch
                // TimeoutException treat all such failures as connection failures.
                if (e.Message.Contains("Command rejected by the server"))
                {
                    throw new InvalidCredentialException(e.Message, e);
                }

                throw new TimeoutException(e.Message, e);
            }
        }

        /// <summary>
        /// Runs a command against a given node, connecting with that node's credentials and the
        /// long timeout. Timeouts pass through unchanged; other exceptions are logged and rethrown
        /// as a new MiveRelClientException holding only the message, with no inner exception.
        /// </summary>
        private Result ExecuteMiverelCommand<Result>(MiverelStorageNode storageNode, Func<Server, Result> command)
        {
            try
            {
                using (var miverelServer = GetServer(storageNode.Ip, storageNode.Port, storageNode.Login, storageNode.Password, true))
                {
                    if (miverelServer != null)
                    {
                        return command(miverelServer);
                    }
                    throw new MiveRelClientException("Connection to MiveRel server unknown error.");
                }
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + storageNode.Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, command.Method.Name);
                // A MiveRelClientException thrown by the command itself is also wrapped again
                // here, and its type and stack trace are kept only in the log.
                throw new MiveRelClientException(e.Message);
            }
        }

        /// <summary>
        /// Same connection and error handling as the Func overload, for commands that return
        /// nothing.
        /// </summary>
        private void ExecuteMiverelCommand(MiverelStorageNode storageNode, Action<Server> command)
        {
            try
            {
                using (var miverelServer = GetServer(storageNode.Ip, storageNode.Port, storageNode.Login, storageNode.Password, true))
                {
                    if (miverelServer != null)
                    {
                        command(miverelServer);
                        return;
                    }
                    throw new MiveRelClientException("Connection to MiveRel server unknown error.");
                }
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + storageNode.Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, command.Method.Name);
                throw new MiveRelClientException(e.Message);
            }
        }

        /// <summary>
        /// Same behavior as the generic ExecuteMiverelCommand overload; the public AddPartner uses
        /// this one.
        /// </summary>
        private T ExecuteMiverelCommandWithResult<T>(MiverelStorageNode storageNode, Func<Server, T> command)
        {
            try
            {
                using (var miverelServer = GetServer(storageNode.Ip, storageNode.Port, storageNode.Login, storageNode.Password, true))
                {
                    if (miverelServer != null)
                    {
                        return command(miverelServer);
                    }
                    throw new MiveRelClientException("Connection to MiveRel server unknown error.");
                }
            }
            catch (TimeoutException e)
            {
                _logger.LogDebug(e.Message);
                _logger.LogError("Storage node '" + storageNode.Ip + "' connection failed. Message: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, command.Method.Name);
                throw new MiveRelClientException(e.Message);
            }
        }

        /// <summary>
        /// Creates an image-file device at path, a target named after the disk, and attaches the
        /// device to it. The returned config lists the new target with the node's first heartbeat
        /// address, or with no address when none is configured.
        /// </summary>
        private MiverelDeviceInfo CreateSimpleDisk(Server miverelServer, string diskName, string path, decimal diskSizeBytes, MiverelStorageNodeParam storageNode, CacheMode cacheMode, decimal cahceSize, BlockSize blockSize)
        {
            var swCachemode = ConvertCacheMode(cacheMode);
            var swBlockSize = ConvertBlockSize(blockSize);
            // The decimal sizes are cast to ulong, which drops any fraction, so 1073741824.5 bytes
            // becomes 1073741824.
            var device = miverelServer.CreateImageFileDevice((ulong)diskSizeBytes, diskName, path, swBlockSize, swCachemode, (ulong)cahceSize);

            var target = miverelServer.CreateTarget(diskName);
            miverelServer.AttachDevice(target.alias, device.name);

            // find IP of heartbeat channel of main device
            var hbIp = storageNode.SyncInterfaces
                .FirstOrDefault(p => p.Type == SyncInterfaceType.Heartbeat)?.Ip;

            var devicesConnectionConfig = new List<MiverelDeviceConnectionConfig>
            {
                new MiverelDeviceConnectionConfig()
                {
                    // The target's name is used as the IQN, while TargetAlias below carries its
                    // alias.
                    TargetIQN = target.name,
                    HeartbeatInterface = string.IsNullOrEmpty(hbIp) ? Array.Empty<string>() : new string[] { hbIp }
                }
            };

            return new MiverelDeviceInfo()
            {
                DeviceName = device.name,
                DeviceSerial = device.serialId,
                DeviceSize = diskSizeBytes,
                DevicesConnectionConfig = devicesConnectionConfig,
                TargetAlias = target.alias
            };
        }

        /// <summary>
        /// Adds partners to an existing device on the main node. An image device is detached and
        /// converted into an HA device with the data partners in one call. An HA device gets each
        /// new data partner added one by one after its sync channels are up. A witness, if any, is
        /// added last.
        /// </summary>
        private Device AddPartner(Server miverelServer, Device device, MiverelStorageNodeParam mainNode, MiverelStorageNodeParam[] partnersNodes)
        {
            // Redirected journal, standard strategy and an empty directory: the same journal
            // settings CreateHaDisk uses.
            var destinationPattern = new HaSettingsSyncJournal()
            {
                typeJournal = TypeSyncJournal.Redirected,
                typeStrategy = TypeSyncStrategy.Standard,
                pathDir = ""
            };
            // Opens a separate connection to mainNode to find the target that holds the device.
            // Its alias, not the device name, is then used to build partner IQNs and channel
            // strings.
            var mainTargetName = ExecuteMiverelCommand(mainNode, (server) =>
                 GetTarget(server, device.name)
            ).alias;

            // Builds parameters for every requested node; only the non-witness entries are kept as
            // HA partners.
            FillPartnersInfo(mainTargetName, partnersNodes, out var partnersInfo);
            var allHaPartnersNodes = partnersInfo.Where(x => x.type == HaNodeType.PartnerDevice).ToArray();
            if (device is HaDevice)
            {
                // For an existing HA device, partners already attached are dropped by target IQN,
                // both from the parameters and from the requested nodes.
                var currentHaPartners = miverelServer.GetHaPartners(device.name);

                allHaPartnersNodes = allHaPartnersNodes
                    .Where(sp => !currentHaPartners.Any(hp => hp.target == sp.target))
                    .ToArray();

                partnersNodes = partnersNodes.Where(pn => !currentHaPartners.Any(hp => hp.target == pn.TargetName)).ToArray();

                // Existing partners plus remaining new nodes may not exceed two; 1 existing plus 2
                // new is 3 and throws, while 1 plus 1 is allowed.
                if(partnersNodes.Length + currentHaPartners.Length > 2) //  for HA additional partners rule
                {
                    throw new Exception("Max partners limited");
                }
            }

            // if exist not witness node 
            bool withoutWitness = partnersNodes.All(p => !p.Witness);

            if (device is ImgDevice)
            {
                // More than two partners for an image device throws before anything on the server
                // changes.
                if(partnersNodes.Length > 2)
                {
                    throw new Exception("Max partners limited");
                }
                // The device is detached from its target before conversion; the new HA device is
                // then created with device.targetName.
                miverelServer.DetachDevice(device.targetName, device.name);
                // create connections for main device
                var mainConnections = BuildPartnersConnection(device.name, false, mainNode);

                // With no witness, the failover type is ForceSingle; with a witness among the
                // partners, it is NodeMajority.
                var failoverMode = withoutWitness ? HaFailoverType.ForceSingle : HaFailoverType.NodeMajority;

                // convert ImageDevice to HA device
                device = miverelServer.CreateHaDevice(device.name, null, device.targetName, HaNodeType.PartnerDevice, failoverMode, mainConnections.ToArray(), destinationPattern, allHaPartnersNodes);
            }
            else if (device is HaDevice)
            {
                // For each new data partner: the node is found by TargetName and its parameters by
                // addr, the parameter channels are replaced with the node's connections from
                // partners, the code waits, and then the partner is added.
                foreach (var partner in allHaPartnersNodes)
                {
                    var nodeInfo = partnersNodes.FirstOrDefault(p => p.TargetName == partner.target);
                    var partnerInfo = partnersInfo.FirstOrDefault(x => x.addr == partner.addr);

                    partnerInfo.channels = BuildPartnersConnection(mainTargetName, true, nodeInfo).ToArray();

                    var connections = BuildPartnersConnection(mainTargetName, false, nodeInfo);

                    // wait and check that sync channel is up and valid
                    var checkChannelValid = WaitChannels(miverelServer, device.name, predicate: validateSyncChannel);
                    // Blocks for up to ten minutes per partner, polling the sync channel flags of
                    // the partners already attached before adding the next one.
                    checkChannelValid.Wait();

                    miverelServer.AddHaPartner(device.name, connections.ToArray(), destinationPattern, partnerInfo);
                }

                var failOverMode = ((HaDevice)device).failoverType;
                // This check runs after the new data partners have been added, so the exception
                // leaves them in place.
                if (failOverMode != HaFailoverType.NodeMajority && withoutWitness == false)
                {
                    throw new Exception("Only NodeMajority strategy for add witness partner");
                }
            }

            // The witness is added only after the non-witness partners report valid sync channels.
            // Its parameters are the first NeighborDevice entry, and its connections come from the
            // first node flagged Witness.
            if (!withoutWitness)
            {
                _logger.LogInformation("Start waiting for partner node sync channels valid for device '" + device.name + "'.");
                // wait and check that sync channel is up and valid
                var checkChannelValid = WaitChannels(miverelServer, device.name, predicate: validateSyncChannel);
                checkChannelValid.Wait();
                _logger.LogInformation($"Waiting for partner node synchronization of device '{device.name}' was completed. [Successfully: {!checkChannelValid.IsCanceled}]");

                // after devic eisn ready  - switching to MN mode 
                var witness = partnersNodes.FirstOrDefault(p => p.Witness);
                var witnessInfo = partnersInfo.FirstOrDefault(x => x.type == HaNodeType.NeighborDevice);
                
                var connections = BuildPartnersConnection(mainTargetName, false, witness);

                miverelServer.AddHaPartner(device.name, connections.ToArray(), destinationPattern, witnessInfo);
            }

            return device;
        }

        /// <summary>
        /// Connects to mainNode with its own credentials, finds the device by id rather than by
        /// name, runs the private AddPartner on that connection, and converts the result using
        /// mainNode.Ip. "Device not found" reaches the caller as MiveRelClientException.
        /// </summary>
        public MiverelDevice AddPartner(string diskId, MiverelStorageNodeParam mainNode, MiverelStorageNodeParam[] partnersNodes)
        {
            return this.ExecuteMiverelCommandWithResult(mainNode, (server) =>
            {
                var device = server.Devices.FirstOrDefault(x => x.id.Equals(diskId));
                if (device == null)
                {
                    throw new Exception("Device not found");
                }
                device = AddPartner(server, device, mainNode, partnersNodes);
                return MiverelConvertHelper.GetMiverelDevice(device, mainNode.Ip);
            });
         
        }

        /// <summary>
        /// Builds one ChannelsHaPartner for each channel in the node's from-partners or to-partners
        /// list. The IQN comes from the channel's address and deviceName. The channel string lists
        /// sync entries, then heartbeat entries, comma-joined, with port 3260 fixed; one sync
        /// address A and one heartbeat address B give "A:sync:3260:1,B:heartbeat:3260:1". Union
        /// drops exact duplicates.
        /// </summary>
        private List<ChannelsHaPartner> BuildPartnersConnection(string deviceName, bool connectionsFromPartners, MiverelStorageNodeParam node)
        {
            var result = new List<ChannelsHaPartner>();

            var interfaces = connectionsFromPartners ? node.ConnectionsFromPartners : node.ConnectionsToPartners;

            foreach (var channel in interfaces)
            {
                string iqn = BuildIQN(channel.Ip, deviceName);

                string[] syncInterface = channel.Interfaces
                    .Where(x => x.Type == SyncInterfaceType.Synchronization)
                    .Select(x => $"{x.Ip}:sync:3260:1")
                    .ToArray();

                string[] hbInterface = channel.Interfaces
                    .Where(x => x.Type == SyncInterfaceType.Heartbeat)
                    .Select(x => $"{x.Ip}:heartbeat:3260:1")
                    .ToArray();

                string partnerChannels = string.Join(",", syncInterface.Union(hbInterface));

                var partner = new ChannelsHaPartner()
                {
                    iqn = iqn,
                    channels = partnerChannels
                };
                result.Add(partner);
            }

            return result;
        }

        /// <summary>
        /// Fills the fixed prefix with the address and device name joined by a hyphen, then
        /// lowercases the whole string, so "Disk1" and "disk1" give the same IQN.
        /// </summary>
        private static string BuildIQN(string ip, string deviceName)
        {
            return string.Format("iqn.2008-08.com.mellavan:{0}-{1}", ip, deviceName).ToLower();
        }

        /// <summary>
        /// Creates an HA disk on the main node. An image file is created under mainNode.Path and
        /// wrapped in an HA device with all data partners in one call, requesting a full initial
        /// sync. A witness is added afterwards, once sync channels are valid.
        /// </summary>
        private MiverelDeviceInfo CreateHaDisk(Server miverelServer, string diskName, decimal diskSizeBytes, MiverelStorageNodeParam mainNode, MiverelStorageNodeParam[] partnersNodes, CacheMode cacheMode, decimal cahceSize, BlockSize blockSize)
        {
            // convert to miverel format
            var swCachemode = ConvertCacheMode(cacheMode);
            var swBlockSize = ConvertBlockSize(blockSize);

            var destinationPattern = new HaSettingsSyncJournal()
            {
                typeJournal = TypeSyncJournal.Redirected,
                typeStrategy = TypeSyncStrategy.Standard,
                pathDir = ""
            };

            Device haDevice;
            // The plain image device comes first; CreateHaDevice below takes its name and turns it
            // into the HA device.
            var device = miverelServer.CreateImageFileDevice((ulong)diskSizeBytes, diskName, mainNode.Path, swBlockSize, swCachemode, (ulong)cahceSize);

            bool withoutWitness = partnersNodes.All(p => !p.Witness);
            // Partner parameters are built from diskName, while the main IQN below uses
            // device.name as returned by the server.
            FillPartnersInfo(diskName, partnersNodes, out var partnersInfo);
            var mainconnections = BuildPartnersConnection(diskName, false, mainNode);

            var allHaPartnersNodes = partnersInfo.Where(x => x.type == HaNodeType.PartnerDevice).ToArray();
            var failoverMode = withoutWitness ? HaFailoverType.ForceSingle : HaFailoverType.NodeMajority;
            // The main node's IQN, built from its address and the device name, is passed as the HA
            // device's target name.
            var iqn = BuildIQN(mainNode.Ip, device.name);

            // Only PartnerDevice parameters are passed here; the witness is excluded and added
            // separately.
            haDevice = miverelServer.CreateHaDevice(device.name, null, iqn, HaNodeType.PartnerDevice, failoverMode, mainconnections.ToArray(), destinationPattern, allHaPartnersNodes, swx.swapi.HaSyncType.Full);

            // Without a witness, the device is returned without waiting for partner sync.
            if (!withoutWitness)
            {
                // wait and check that sync channel is up and valid
                var checkChannelValid = WaitChannels(miverelServer, haDevice.name, predicate: validateSyncChannel);
                checkChannelValid.Wait();

                _logger.LogInformation("Add Witness Node.");

                // after device is ready  - switching to MN mode 
                var witness = partnersNodes.FirstOrDefault(p => p.Witness);
                // We assume that the witness is always present at the time of creation in the partners = We should identify it by just the node type
                var witnessInfo = partnersInfo.FirstOrDefault(x => x.type == HaNodeType.NeighborDevice);

                var witnessToPartnerConnections = BuildPartnersConnection(diskName, false, witness);

                miverelServer.AddHaPartner(haDevice.name, witnessToPartnerConnections.ToArray(), destinationPattern, witnessInfo);

                _logger.LogInformation("Witness partner has been successfully added.");
            }

            // Collects every heartbeat address of the main node, where CreateSimpleDisk takes only
            // the first.
            var hbInterfaces = mainNode.SyncInterfaces
                .Where(p => p.Type == SyncInterfaceType.Heartbeat)
                .Select(x => x.Ip).ToList();

            var devicesConnectionConfig = new List<MiverelDeviceConnectionConfig>
            {
                new MiverelDeviceConnectionConfig()
                {
                    TargetIQN = haDevice.targetName,
                    HeartbeatInterface = !hbInterfaces.Any() ? Array.Empty<string>() : hbInterfaces.ToArray()
                }
            };
            // Appends one config entry for each partner the server now reports after creation.
            GenerateDeviceConfig(miverelServer, haDevice, devicesConnectionConfig);

            // A separate connection to mainNode looks up the alias of the target that holds the
            // new device.
            var targetAlias = ExecuteMiverelCommand(mainNode, (server) =>
                GetTarget(server, haDevice.name)
            ).alias;
            _logger.LogInformation("Target '" + targetAlias + "' found");

            return new MiverelDeviceInfo()
            {
                DeviceName = haDevice.name,
                DeviceSerial = haDevice.serialId,
                DeviceSize = diskSizeBytes,
                DevicesConnectionConfig = devicesConnectionConfig,
                TargetAlias = targetAlias
            };
        }

        /// <summary>
        /// For each partner, appends its target IQN and heartbeat addresses as dotted strings built
        /// from the four byte fields. hbChannels must not be null, because Any is called on it
        /// directly.
        /// </summary>
        private void GenerateDeviceConfig(Server miverelServer, Device haDevice, List<MiverelDeviceConnectionConfig> devicesConnectionConfig)
        {
            var partners = miverelServer.GetHaPartners(haDevice.name);

            foreach (var partner in partners)
            {
                devicesConnectionConfig.Add(new MiverelDeviceConnectionConfig()
                {
                    TargetIQN = partner.target,
                    HeartbeatInterface = partner.hbChannels.Any()
                        ? partner.hbChannels.Select(p => string.Format($"{p.ip.b1}.{p.ip.b2}.{p.ip.b3}.{p.ip.b4}")).ToList()
                        : Array.Empty<string>()
                });
            }
        }

        /// <summary>
        /// For each node: addr includes the port when it is nonzero, a witness becomes
        /// NeighborDevice and any other node PartnerDevice, and location is the node's path. The
        /// target IQN comes from the node's address and diskName. Channels come from
        /// ConnectionsFromPartners for a witness and ConnectionsToPartners otherwise.
        /// </summary>
        private void FillPartnersInfo(string diskName, MiverelStorageNodeParam[] partnersNodes, out List<HaPartnerParams> partnersInfo)
        {
            partnersInfo = new List<HaPartnerParams>();

            foreach (var partnersNode in partnersNodes)
            {
                var witness = partnersNode.Witness;
                var info = new HaPartnerParams()
                {
                    addr = partnersNode.Port != 0 ? $"{partnersNode.Ip}:{partnersNode.Port}" : partnersNode.Ip,
                    type = partnersNode.Witness ? HaNodeType.NeighborDevice : HaNodeType.PartnerDevice,
                    location = partnersNode.Path,
                    target = BuildIQN(partnersNode.Ip, diskName),
                    channels = BuildPartnersConnection(diskName, witness, partnersNode).ToArray(),
                };

                partnersInfo.Add(info);
            }
        }

        /// <summary>
        /// Formats channels as address, type, port and 1, using each channel's real port. A type
        /// other than sync or hb leaves the type field empty, as in "A::3260:1".
        /// </summary>
        private List<string> GetChannels(HaChannelInfo[] haChannels, HaChannelType type)
        {
            var channelType = string.Empty;

            switch (type)
            {
                case HaChannelType.sync:
                    channelType = "sync";
                    break;
                case HaChannelType.hb:
                    channelType = "heartbeat";
                    break;
            }

            return haChannels.Select(x => $"{x.ip.b1}.{x.ip.b2}.{x.ip.b3}.{x.ip.b4}:{channelType}:{x.port}:1").ToList();
        }

        /// <summary>
        /// Passes the device name to the overload that does the polling.
        /// </summary>
        private async Task WaitSynchronizedPartners(Server miverelServer, Device haDevice, bool waitUntilSynchronized = false)
        {
            await WaitSynchronizedPartners(miverelServer, haDevice.name, waitUntilSynchronized);
        }

        /// <summary>
        /// Returns a task that polls partners every second for up to ten minutes until all
        /// non-witness partners report Synchronized. When waitUntilSynchronized is false, it
        /// returns right after a warning. A timeout logs a warning and completes normally.
        /// </summary>
        private Task WaitSynchronizedPartners(Server miverelServer, string haName, bool waitUntilSynchronized)
        {
            // The token given to Task.Run only stops a task that has not started yet; the loop
            // reads IsCancellationRequested itself.
            var waitSyncCanceletion = new CancellationTokenSource(TimeSpan.FromMinutes(10));

            return Task.Run(async () =>
            {
                if (!waitUntilSynchronized)
                {
                    _logger.LogWarning($"Wait synchronization partners for current operation is turn off.");
                    return;
                }

                var parthetsSyncSuccess = false;
                HaPartner[] haPartners;
                // The one-second delay runs after every check, including the successful one, so a
                // wait lasts at least one second.
                do
                {
                    haPartners = miverelServer.GetHaPartners(haName);
                    // An empty or witness-only partner list makes All true, so the loop ends after
                    // one pass.
                    parthetsSyncSuccess = haPartners
                        .Where(x => x.type != HaNodeType.NeighborDevice) // exclude witness from sync waiting
                        .All(p => p.syncStatus == HaSyncStatus.Synchronized);

                    // check parthetsSyncSuccess and waitSyncCanceletion.IsCancellationRequested
                    await Task.Delay(TimeSpan.FromSeconds(1));
                } while (!parthetsSyncSuccess && !waitSyncCanceletion.IsCancellationRequested);

                if (waitSyncCanceletion.IsCancellationRequested && !parthetsSyncSuccess)
                {
                    _logger.LogWarning($"{nameof(WaitSynchronizedPartners)} timeout");
                }

            }, waitSyncCanceletion.Token);
        }

        /// <summary>
        /// Same ten-minute polling as WaitSynchronizedPartners, but with the caller's predicate
        /// over non-witness partners. It delays only while the predicate is not yet met, so an
        /// immediate success returns without waiting.
        /// </summary>
        private Task WaitChannels(Server miverelServer, string haName, Func<HaPartner, bool> predicate)
        {
            var waitSyncCanceletion = new CancellationTokenSource(TimeSpan.FromMinutes(10));

            return Task.Run(async () =>
            {
                bool syncChannelSuccess = false;
                HaPartner[] haPartners;
                do
                {
                    haPartners = miverelServer.GetHaPartners(haName);
                    syncChannelSuccess = haPartners.Where(x => x.type != HaNodeType.NeighborDevice)
                        .All(predicate);

                    if (!syncChannelSuccess)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }

                } while (!syncChannelSuccess && !waitSyncCanceletion.IsCancellationRequested);

                if (waitSyncCanceletion.IsCancellationRequested && !syncChannelSuccess)
                {
                    _logger.LogWarning("WaitSyncChannels timeout");
                }

            }, waitSyncCanceletion.Token);
        }

        /// <summary>
        /// Polls the completion flag of the maintenance command every second and stops when it
        /// becomes true. The warning is logged only if the ten minutes run out before that.
        /// </summary>
        private Task WaitMaintenanceState(Server miverelServer, string device, ulong idCmd)
        {
            var waitSyncCanceletion = new CancellationTokenSource(TimeSpan.FromMinutes(10));

            return Task.Run(async () =>
            {
                do
                {
                    bool state;
                    miverelServer.IsCompletedSwitchMaintenanceMode(device,idCmd, out state);
                    if (state)
                        break;
                    await Task.Delay(TimeSpan.FromSeconds(1));

                } while (!waitSyncCanceletion.IsCancellationRequested);

                if (waitSyncCanceletion.IsCancellationRequested)
                {
                    _logger.LogWarning($"{nameof(WaitMaintenanceState)} timeout");
                }
            }

            , waitSyncCanceletion.Token);

        }

        /// <summary>
        /// Ascending order, so the lowest Priority value comes first and becomes the main node.
        /// </summary>
        private IEnumerable<MiverelStorageNodeParam> OrderNodesByPriority(IEnumerable<MiverelStorageNodeParam> storageNodes)
        {
            var orderedStorageNodes = storageNodes.OrderBy(p => p.Priority);
            return orderedStorageNodes;
        }

        /// <summary>
        /// Returns the first target whose device list contains deviceName exactly, or null when
        /// none does.
        /// </summary>
        private swapi.Target GetTarget(swx.Server miverelServer, string deviceName)
        {
            var target = miverelServer.Targets.FirstOrDefault(p => p.devices.Any(name => name == deviceName));
            return target;
        }

        /// <summary>
        /// Unknown cache modes are logged as a warning and sent as none.
        /// </summary>
        private swapi.CacheMode ConvertCacheMode(Common.Types.CacheMode cacheMode)
        {
            switch (cacheMode)
            {
                case Common.Types.CacheMode.None: return swapi.CacheMode.none;
                case Common.Types.CacheMode.WriteBack: return swapi.CacheMode.writeBack;
                case Common.Types.CacheMode.WriteThrough: return swapi.CacheMode.writeThrough;
                default:
                    _logger.LogWarning($"Not supported cache mode: '{cacheMode}'");
                    return swapi.CacheMode.none;
            }
        }

        /// <summary>
        /// Any value other than the two CHAP modes maps to atDenied.
        /// </summary>
        private static AuthType GetSwxChapAuthType(MiverelAuthTypeChap chapType)
            => chapType switch
            {
                MiverelAuthTypeChap.Bidirectional => AuthType.atBidirectional,
                MiverelAuthTypeChap.Unidirectional => AuthType.atUnidirectional,
                _ => AuthType.atDenied
            };

        /// <summary>
        /// Any block size other than 512 or 4096 falls back to 512-byte sectors without a warning.
        /// </summary>
        private SectorSize ConvertBlockSize(Common.Types.BlockSize blockSize)
        {
            switch (blockSize)
            {
                case Common.Types.BlockSize._512: return swapi.SectorSize._512;
                case Common.Types.BlockSize._4096: return swapi.SectorSize._4096;
            }
            return swapi.SectorSize._512; //default
        }

        /// <summary>
        /// With "/" as separator, "/mnt/pool/dev/x.img" splits into "", "mnt", "pool", ..., and the
        /// first two parts join to "/mnt". Any exception is logged and the full path is returned
        /// instead.
        /// </summary>
        private string GetDiskName(string filepath)
        {
            try
            {
                // Identifies a device path (e.g. D:\SWDisk2\OtherDevice\SWDisk2_1.swdsk)
                // by the first two directories in the path (D:\SWDisk2)
                var separator = filepath.Contains('/') ? "/" : "\\";
                var diskName = string.Join(separator, filepath.Split(separator).Take(2));
                return diskName;
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetDiskName));
                return filepath;
            }
        }

        /// <summary>
        /// Adds the sizes of other disks to the pool totals. Each target's device file path is
        /// reduced with GetDiskName, the pool's own disk is excluded, duplicates are removed, and
        /// each remaining disk is queried. A failure is logged, and the pool is returned with
        /// whatever sums were added before it.
        /// </summary>
        private MiverelStoragePool GetOtherDisksInfo(swx.Server miverelServer, MiverelStoragePool miverelStoragePool)
        {
            try
            {
                // GetTargets opens its own connection to this client's node, separate from
                // miverelServer.
                var diskNames = GetTargets()
                    .Where(x => x.Device != null)
                    .Select(x => GetDiskName(x.Device.FilePath))
                    .Where(x => x != GetDiskName(miverelStoragePool.StoragePoolPath))
                    .Distinct();             
                foreach (var diskName in diskNames)
                {
                    var diskSize = miverelServer.GetDiskSize(diskName);
                    miverelStoragePool.Size += (long)diskSize.total;
                    miverelStoragePool.SizeRemaining += (long)diskSize.free;
                }
            }
            catch (Exception e)
            {
                _logger.LogDebug(e.Message);
                LogErrorMessage(e, nameof(GetOtherDisksInfo));
            }
            return miverelStoragePool;
        }

        /// <summary>
        /// Builds a message naming the empty fields; with both empty, it reads "Login is
        /// empty.Password is empty."
        /// </summary>
        private void ValidateCredentials(string login, string password)
        {
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                var message = string.Empty;
                if (string.IsNullOrEmpty(login))
                {
                    message += "Login is empty.";
                }
                if (string.IsNullOrEmpty(password))
                {
                    message += "Password is empty.";
                }

                throw new InvalidCredentialException(message);
            }
        }

        /// <summary>
        /// Parses only the first space-separated token with the exact format yyyy-MM-dd in
        /// invariant culture; a null or empty input gives null. On a parse failure, it logs and
        /// returns localDate, which TryParseExact sets to DateTime.MinValue, not null.
        /// </summary>
        private DateTime? ConvertExpirationDate(string expirationDate)
        {
            if (string.IsNullOrEmpty(expirationDate)) return default;

            var license = expirationDate.Split(" ").First();
            if (!DateTime.TryParseExact(license, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var localDate))
            {
                _logger.LogError($"Can't parse '{expirationDate}' to date");
                return localDate;
            }
            return localDate;
        }

        #endregion

        #region SW StatusCodeExeption logic
        /// <summary>
        /// Zero means success. Any other status reads the API's last error message, logs it with
        /// the code, and throws MiveRelClientException.
        /// </summary>
        private void CheckError(int error)
        {
            if (error == 0) return;

            var message = swx.swapi.GetLastErrorMessage();

            _logger.LogError($"MiveRelClient action failed: [ Error code: {error}, message: {message}]");
            throw new MiveRelClientException(message);
        }
        #endregion
    }
}
