/*
 * STAND-IN for the storage service's native client SDK (namespace swx), which can't be had here.
 * swapi: the SDK's static class with the nested types and the two static calls that
 * MiveRel.Service.Client.SWX uses, nothing more. Licence files are always refused.
 */
namespace swx
{
    /// <summary>
    /// Imitates a storage SDK's static API with plain data classes and two static calls.
    /// ReadLicenseFile always sets info to null, stores a refusal message in a per-thread field and
    /// returns 1. GetLastErrorMessage gives that message, or an empty string if none was set on the
    /// calling thread. HaDevice reports Synchronized, with syncPercent 100, only when every partner
    /// is a NeighborDevice or is itself Synchronized, and NotSynchronized with 0 otherwise.
    /// Device.Size joins the two 32-bit halves, so sizeHigh 1 and sizeLow 0 give 4294967296.
    /// </summary>
    public static class swapi
    {
        [ThreadStatic]
        private static string _lastErrorMessage;

        public delegate void ProgressProc(int percent);

        public enum CacheMode { none, writeBack, writeThrough }
        public enum SectorSize { _512 = 512, _4096 = 4096 }
        public enum HaNodeType { none, PartnerDevice, NeighborDevice, Mirror }
        public enum HaFailoverType { none, ForceSingle, NodeMajority }
        public enum HaSyncType { None, Full, FFU, MarkSynchronized, PrimaryTakeover, ReverseFullAll, ReverseFullEmpty }
        public enum HaSyncStatus { Synchronized = 1, Synchronizing = 2, NotSynchronized = 3 }
        public enum HaMnModeStatus { Disabled, Enabled }
        public enum HaChannelType { sync, hb }
        public enum TypeSyncJournal { Redirected }
        public enum TypeSyncStrategy { Standard }
        public enum AuthType { atDenied, atUnidirectional, atBidirectional }
        public enum AclScope { aclTarget }
        public enum AclAction { aclAllow, aclDeny }

        public class Device
        {
            public string id, name, serialId, type, storage, targetName;
            public uint scsiLun, state, sizeHigh, sizeLow;
            public SectorSize logicalSector;
            public CacheMode cacheMode;
            public ulong cacheSize;

            internal Device Copy() => (Device)MemberwiseClone();

            internal ulong Size
            {
                get => ((ulong)sizeHigh << 32) | sizeLow;
                set { sizeHigh = (uint)(value >> 32); sizeLow = (uint)value; }
            }
        }

        public class ImgDevice : Device
        {
            public string file;
        }

        public class HaDevice : Device
        {
            public string header;
            public bool waitingAutosync;
            public uint syncTrafficShare = 50, autosyncPriority, syncTimeEstim;
            public HaNodeType nodeType;
            public HaFailoverType failoverType;
            public HaMnModeStatus maintenanceMode;
            internal readonly List<HaPartner> Partners = new List<HaPartner>();

            public uint partnersCount => (uint)Partners.Count;
            public HaSyncStatus syncStatus => Partners.All(p => p.type == HaNodeType.NeighborDevice || p.syncStatus == HaSyncStatus.Synchronized)
                ? HaSyncStatus.Synchronized : HaSyncStatus.NotSynchronized;
            public uint syncPercent => syncStatus == HaSyncStatus.Synchronized ? 100u : 0u;
        }

        public class Target
        {
            public string id, name, alias;
            public string[] devices = Array.Empty<string>();
        }

        public class IpAddress
        {
            public byte b1, b2, b3, b4;
        }

        public class HaChannelInfo
        {
            public IpAddress ip;
            public uint port;
            public bool valid;
        }

        public class HaPartner
        {
            public string target, storageType;
            public uint priority, syncPercent, syncTimeEstim;
            public HaNodeType type;
            public HaSyncStatus syncStatus;
            public HaChannelInfo[] hbChannels, syncChannels;
            internal AuthType AuthType;
            internal string[] AuthNamesAndSecrets;
            internal string Address;

            public bool syncChannel => syncChannels.Any(c => c.valid);
            public bool hbChannel => hbChannels.Any(c => c.valid);
        }

        public class ChannelsHaPartner
        {
            public string iqn, channels;
        }

        public class HaPartnerParams
        {
            public string addr, location, target;
            public HaNodeType type;
            public ChannelsHaPartner[] channels;
        }

        public class HaSettingsSyncJournal
        {
            public TypeSyncJournal typeJournal;
            public TypeSyncStrategy typeStrategy;
            public string pathDir;
        }

        public class NetInterface
        {
            public string ip, mask, mac;
            public uint port;
        }

        public class Chap
        {
            public string id, target, nameLocal, namePeer;
            internal string SecretLocal, SecretPeer;
        }

        public class AclRecord
        {
            public string id, name;
            public string[] sources, destinations, targets;
            public AclAction action;
        }

        public class DiskSize
        {
            public ulong total, free;
        }

        public class SystemInfo
        {
            public ulong ramAvailMB;
        }

        public class VersionInfo
        {
            public string version;
            public int build;
        }

        /// <summary>An installed licence; this stand-in never has one.</summary>
        public class License
        {
            public bool free, trial, webSpdkNvmf, webBackuprepoAllowed, webFilesharesAllowed, webSwVsan, webVcenterpluginAllowed;
            public int activeCount, servers;
            public uint id, type;
            public ulong maxStorageMB;
            public string[] plugins, pluginsUnlim;
            public string machineId, org, expDate;
        }

        public class LicenseFileInfo
        {
            public Dictionary<string, string> flags = new Dictionary<string, string>();
            public DateTime? expirationDate;
        }

        /// <summary>Reads a licence file: always refused here (no licence server), status 1.</summary>
        public static int ReadLicenseFile(string path, bool verify, out LicenseFileInfo info)
        {
            info = null;
            _lastErrorMessage = $"License file '{path}' refused: the stand-in SDK has no licence server.";
            return 1;
        }

        public static string GetLastErrorMessage() => _lastErrorMessage ?? string.Empty;
    }
}
