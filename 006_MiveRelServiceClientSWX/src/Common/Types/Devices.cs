/*
 * Device data as the storage service reports it and as returned when a disk is added: full device
 * state, a name-and-serial identity, and the new disk's targets with their heartbeat interfaces.
 */
using System.Collections.Generic;

namespace MiveRel.Service.Client.Common.Types
{
    public class MiverelDevice
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string SerialId { get; set; }
        public string DeviceType { get; set; }
        public string DeviceLUN { get; set; }
        public string FilePath { get; set; }
        public string Storage { get; set; }
        public string OwnerStorageIp { get; set; }
        public long Size { get; set; }
        public int SectorSize { get; set; }
        public string CacheMode { get; set; }
        public ulong CacheSize { get; set; }
        public int State { get; set; }
        public bool IsHaDevice { get; set; }
        public int ReplicationFactor { get; set; }
        /// <summary>
        /// The node and failover types are global aliases of the storage service's own enums.
        /// </summary>
        public MiverelHaNodeType HaNodeType { get; set; }
        public MiverelFailoverType FailoverType { get; set; }
        public MiverelSyncPriority SyncPriority { get; set; }
        public int SyncTrafficShare { get; set; }
        public int SyncStatus { get; set; }
        /// <summary>
        /// Nullable, so a device can carry no sync percentage.
        /// </summary>
        public int? SyncPercent { get; set; }
        public string EstimatedTime { get; set; }
        public int WaitAutosynch { get; set; }
        public bool IsWaitingAutosync { get; set; }
        public bool MaintenanceMode { get; set; }
    }

    /// <summary>
    /// Identifies a device to resize by its name and serial together.
    /// </summary>
    public class MiverelDeviceIdentity
    {
        public string DeviceName { get; set; }
        public string DeviceSerial { get; set; }
    }

    /// <summary>
    /// What AddDiskDevice returns: the new disk's name, serial, decimal size, target alias and
    /// connection settings for each target.
    /// </summary>
    public class MiverelDeviceInfo
    {
        public string DeviceName { get; set; }
        public string DeviceSerial { get; set; }
        public decimal DeviceSize { get; set; }
        public string TargetAlias { get; set; }
        public List<MiverelDeviceConnectionConfig> DevicesConnectionConfig { get; set; }
    }

    /// <summary>
    /// One target IQN and the heartbeat interfaces used with it.
    /// </summary>
    public class MiverelDeviceConnectionConfig
    {
        public string TargetIQN { get; set; }
        public IEnumerable<string> HeartbeatInterface { get; set; }
    }
}
