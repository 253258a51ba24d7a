/*
 * Declares the operations a client performs on one storage node: CHAP and ACL entries, targets and
 * devices, HA partners and their synchronization, disk resizing and removal, licences, the storage
 * pool and free space.
 */
using MiveRel.Service.Client.Common.Types;
using System.Collections.Generic;

namespace MiveRel.Service.Client.Common
{
    /// <summary>
    /// Client of one storage node's storage service.
    /// </summary>
    public interface IMiveRelServiceClient
    {
        /// <summary>
        /// Reports the progress of a synchronization in percent.
        /// </summary>
        delegate void Progress(int percent);

        /// <summary>
        /// Address and login of the node this client was set up for; the password is not exposed.
        /// </summary>
        string Ip { get; }
        int Port { get; }
        string Login { get; }
        IEnumerable<MiverelChap> Chaps { get; }

        /// <summary>
        /// The peer name and secret are optional and default to empty strings.
        /// </summary>
        void AddChap(string target, string nameLocal, string secretLocal, string namePeer = "", string secretPeer = "");
        void RemoveChap(string id);
        /// <summary>
        /// All credentials default to empty strings, and the auth type is one of Denied,
        /// Unidirectional or Bidirectional.
        /// </summary>
        void SetHaAuthParams(string device, string partner, MiverelAuthTypeChap chapAuthType, string nameLocal = "", string secretLocal = "", string namePeer = "", string secretPeer = "");
        IEnumerable<MiverelTarget> GetTargets();
        IEnumerable<MiverelDevice> GetDevices();
        MiverelStorageInfo GetStorageInfo();
        MiverelStorageNodeLicense GetStorageNodeLicenseInfo();
        /// <summary>
        /// The callback receives progress as a percentage through the nested Progress delegate.
        /// </summary>
        void SyncHaDevice(string device, MiverelHaSyncType syncType, string source, Progress progress);
        /// <summary>
        /// The share is a percentage of synchronization traffic.
        /// </summary>
        void SetSyncPriority(string device, int syncShareInPercentage);
        /// <summary>
        /// Both resize calls take the new size as a long and identify the device by its name and
        /// serial.
        /// </summary>
        bool ExtendSizeDisk(long newDiskSize, MiverelDeviceIdentity deviceIdentity);
        bool ShrinkSizeDisk(long newDiskSize, MiverelDeviceIdentity deviceIdentity);
        bool RemoveStorage(string targetAlias, bool removeDataFromDisk);
        bool RemoveDevice(string deviceName, bool completely = true);
        MiverelHaPartner[] GetHaPartners(string deviceName);
        void SwitchMaintenanceMode(string device, bool state, bool force);
        void RemoveHaPartner(string deviceName, string[] targetNames, bool removeData = false);
        IEnumerable<ActiveSyncInterface> GetMiverelNodeInterfaces();
        /// <summary>
        /// The disk size is a decimal count of bytes and the cache size is in megabytes; the block
        /// size defaults to 512 bytes.
        /// </summary>
        MiverelDeviceInfo AddDiskDevice(string diskName, string path, decimal diskSizeBytes, IEnumerable<MiverelStorageNodeParam> targetStorageNodes, CacheMode cacheMode, decimal cacheSizeMb, BlockSize blockSize = BlockSize._512);
        MiverelDevice AddPartner(string diskId, MiverelStorageNodeParam mainNode, MiverelStorageNodeParam[] partnersNodes);
        NodeSpaceInfo GetMiverelNodeFreeSpace();
        IEnumerable<IpAliaseInfo> GetStorageNodeIpAliases();
        bool SetLicense(string filePath);
        bool RemoveLicense();
        LicenseFileInfo GetLicenseFileInfo(string filePath);
        bool RemoveDeviceFolders(Dictionary<MiverelStorageNode, string> storageNodes, string targetAlias);
        string SetStoragePoolPath(string storagePoolPath);
        void AddDenyACL(string target, string source);
        void RemoveACL(string id);
        void UpdateACL(string id, bool allow);
        void MarkSynchronized(string device);
    }
}
