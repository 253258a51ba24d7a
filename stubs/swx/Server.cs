/*
 * STAND-IN for the storage service's native client SDK (namespace swx), which can't be had here.
 * Server: one session to a storage node. Each node's devices, targets, sessions, HA partners, CHAPs,
 * ACL records and storage pool are kept in memory per node address and shared by every Server opened
 * on that address. Only loopback addresses are served; the first session on an address sets its
 * credentials. Image files are made (sparse) in the given folder. As the service does, an HA partner
 * given with its address gets its side made on that node (image, HA device and target; a witness no
 * image), which removing the partner or the HA device removes again. SetLicense always refuses and
 * License stays null.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using static swx.swapi;

namespace swx
{
    public class Server : IDisposable
    {
        private const string IqnPrefix = "iqn.2008-08.com.mellavan:";

        private class Node
        {
            public string Login, Password, StoragePool = Path.GetTempPath();
            public readonly List<Device> Devices = new List<Device>();
            public readonly List<Target> Targets = new List<Target>();
            public readonly Dictionary<string, List<string>> Sessions = new Dictionary<string, List<string>>();
            public readonly List<Chap> Chaps = new List<Chap>();
            public readonly List<AclRecord> AclRecords = new List<AclRecord>();
            public int LastId;
        }

        private static readonly ConcurrentDictionary<string, Node> Nodes = new ConcurrentDictionary<string, Node>();
        private readonly Node _node;
        private readonly string _host;

        public Server(string address, string login, string password, uint sendTimeoutMs, uint receiveTimeoutMs) : this(address)
        {
            if (_node.Login == null)
            {
                (_node.Login, _node.Password) = (login, password);
            }
            if (_node.Login != login || _node.Password != password)
            {
                throw new Exception("Command rejected by the server: wrong login or password.");
            }
        }

        // The node at an address, as the service reaches a partner's node.
        private Server(string address)
        {
            _host = address.Split(':')[0];
            if (_host != "localhost" && !(IPAddress.TryParse(_host, out var ip) && IPAddress.IsLoopback(ip)))
            {
                throw new Exception($"Connection to {address} timed out: the stand-in serves this machine only.");
            }
            _node = Nodes.GetOrAdd(address, _ => new Node());
        }

        public void Dispose()
        {
        }

        public License License { get; private set; }
        public VersionInfo VersionInfo => new VersionInfo { version = typeof(Server).Assembly.GetName().Version.ToString(2), build = typeof(Server).Assembly.GetName().Version.Build };
        public string HostName => Dns.GetHostName();
        public Device[] Devices => _node.Devices.Select(d => d.Copy()).ToArray();
        public Target[] Targets => _node.Targets.ToArray();
        public Chap[] Chaps => _node.Chaps.ToArray();
        public AclRecord[] ACLRecordsIscsi => _node.AclRecords.ToArray();

        public string StoragePool
        {
            get => _node.StoragePool;
            set => _node.StoragePool = Directory.CreateDirectory(value).FullName;
        }

        public SystemInfo SystemInfo => new SystemInfo
        {
            ramAvailMB = ulong.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024
        };

        public NetInterface[] NetInterfaces => NetworkInterface.GetAllNetworkInterfaces()
            .SelectMany(n => n.GetIPProperties().UnicastAddresses
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => new NetInterface { ip = a.Address.ToString(), mask = a.IPv4Mask.ToString(), mac = n.GetPhysicalAddress().ToString(), port = 3260 }))
            .ToArray();

        public DiskSize GetDiskSize(string path)
        {
            var folder = Path.GetFullPath(path);
            while (!Directory.Exists(folder))
            {
                folder = Path.GetDirectoryName(folder);
            }
            var drive = new DriveInfo(folder);
            return new DiskSize { total = (ulong)drive.TotalSize, free = (ulong)drive.AvailableFreeSpace };
        }

        public void SetLicense(string filePath)
        {
            throw new Exception($"License '{filePath}' refused: the stand-in SDK has no licence server.");
        }

        public void RemoveLicense()
        {
            License = null;
        }

        public ImgDevice CreateImageFileDevice(ulong size, string name, string path, SectorSize sectorSize, CacheMode cacheMode, ulong cacheSize)
        {
            if (_node.Devices.Any(d => d.name == name))
            {
                throw new Exception($"Device '{name}' already exists.");
            }
            var folder = Directory.CreateDirectory(string.IsNullOrEmpty(path) ? _node.StoragePool : path).FullName;
            var device = new ImgDevice
            {
                id = NextId("imagefile"), name = name, serialId = Guid.NewGuid().ToString("N")[..16], type = "Image file",
                file = Path.Combine(folder, name + ".img"), logicalSector = sectorSize, cacheMode = cacheMode, cacheSize = cacheSize
            };
            device.storage = device.name;
            using (var file = new FileStream(device.file, FileMode.CreateNew))
            {
                file.SetLength((long)size);
            }
            device.Size = size;
            _node.Devices.Add(device);
            return device;
        }

        public HaDevice CreateHaDevice(string storage, string header, string target, HaNodeType nodeType, HaFailoverType failoverType,
            ChannelsHaPartner[] connections, HaSettingsSyncJournal journal, HaPartnerParams[] partners, HaSyncType syncType = HaSyncType.None)
        {
            var image = (ImgDevice)GetDevice(storage);
            var device = AddHaDevice(image, "HA" + storage, storage, header ?? image.file, target, storage, nodeType, failoverType);
            foreach (var partner in partners ?? Array.Empty<HaPartnerParams>())
            {
                AddHaPartner(device.name, connections, journal, partner);
            }
            if (syncType != HaSyncType.None)
            {
                MarkSynchronized(device.name);
            }
            return device;
        }

        public void AddHaPartner(string deviceName, ChannelsHaPartner[] connections, HaSettingsSyncJournal journal, HaPartnerParams partner)
        {
            var device = GetHaDevice(deviceName);
            if (device.Partners.Any(p => p.target == partner.target))
            {
                throw new Exception($"'{partner.target}' is already a partner of '{deviceName}'.");
            }
            if (partner.addr != null)
            {
                AddPartnerSide(device, connections, partner);
            }
            var added = NewPartner(partner.target, partner.type, partner.channels, (uint)device.Partners.Count + 1);
            added.Address = partner.addr;
            device.Partners.Add(added);
            Sessions(device.targetName).Add(partner.target);
        }

        // The service's part on the partner's node: its image (none for a witness), HA device and target,
        // with this device's target as its partner.
        private void AddPartnerSide(HaDevice device, ChannelsHaPartner[] connections, HaPartnerParams partner)
        {
            var side = new Server(partner.addr);
            ImgDevice image = null;
            if (partner.type != HaNodeType.NeighborDevice)
            {
                image = side.CreateImageFileDevice(device.Size, device.storage, partner.location, device.logicalSector, device.cacheMode, device.cacheSize);
            }
            var sideDevice = side.AddHaDevice(device, device.name, image?.name, image?.file, partner.target, GetTarget(device.targetName).alias, partner.type, device.failoverType);
            sideDevice.Partners.Add(NewPartner(device.targetName, device.nodeType, connections, 1));
            side.Sessions(partner.target).Add(device.targetName);
        }

        // Removes a partner's side from its node, when this node made it and it is still there.
        private static void RemovePartnerSide(HaPartner partner, bool removeData)
        {
            if (partner.Address == null || !Nodes.TryGetValue(partner.Address, out _))
            {
                return;
            }
            var side = new Server(partner.Address);
            var target = side.FindTarget(partner.target);
            if (target != null)
            {
                side.RemoveTarget(target.name);
                foreach (var deviceName in target.devices)
                {
                    side.RemoveDevice(deviceName, removeData);
                }
            }
        }

        private HaDevice AddHaDevice(Device template, string name, string storage, string header, string target, string alias, HaNodeType nodeType, HaFailoverType failoverType)
        {
            var device = new HaDevice
            {
                id = NextId("HAImage"), name = name, serialId = template.serialId, type = "HA Image", storage = storage,
                header = header, logicalSector = template.logicalSector, cacheMode = template.cacheMode, cacheSize = template.cacheSize,
                nodeType = nodeType, failoverType = failoverType, Size = template.Size
            };
            _node.Devices.Add(device);
            if (FindTarget(target) == null)
            {
                _node.Targets.Add(new Target { id = NextId("target"), name = target, alias = alias });
            }
            AttachDevice(target, device.name);
            return device;
        }

        private static HaPartner NewPartner(string target, HaNodeType type, ChannelsHaPartner[] connections, uint priority)
        {
            var channels = (connections ?? Array.Empty<ChannelsHaPartner>())
                .SelectMany(c => (c.channels ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
                .Select(c => c.Split(':'))
                .ToArray();
            HaChannelInfo[] Channels(string kind) => channels.Where(c => c[1] == kind).Select(c =>
            {
                var bytes = IPAddress.Parse(c[0]).GetAddressBytes();
                return new HaChannelInfo { ip = new IpAddress { b1 = bytes[0], b2 = bytes[1], b3 = bytes[2], b4 = bytes[3] }, port = uint.Parse(c[2]), valid = true };
            }).ToArray();
            return new HaPartner
            {
                target = target, type = type, storageType = "HA Image", priority = priority,
                syncStatus = HaSyncStatus.NotSynchronized, hbChannels = Channels("heartbeat"), syncChannels = Channels("sync")
            };
        }

        public HaPartner[] GetHaPartners(string deviceName)
        {
            return GetDevice(deviceName) is HaDevice device ? device.Partners.ToArray() : Array.Empty<HaPartner>();
        }

        public void RemoveHaPartners(string deviceName, string[] targets, bool removeData)
        {
            var device = GetHaDevice(deviceName);
            foreach (var target in targets)
            {
                var partner = GetPartner(device, target);
                device.Partners.Remove(partner);
                Sessions(device.targetName).Remove(target);
                RemovePartnerSide(partner, removeData);
            }
        }

        public void SetHaAuthParams(string deviceName, string partnerTarget, AuthType authType, string nameLocal, string secretLocal, string namePeer, string secretPeer)
        {
            var partner = GetPartner(GetHaDevice(deviceName), partnerTarget);
            partner.AuthType = authType;
            partner.AuthNamesAndSecrets = new[] { nameLocal, secretLocal, namePeer, secretPeer };
        }

        public void SyncHaDevice(string deviceName, HaSyncType syncType, string source, ProgressProc progress)
        {
            var partners = GetHaDevice(deviceName).Partners.Where(p => p.type != HaNodeType.NeighborDevice).ToList();
            for (var i = 0; i < partners.Count; i++)
            {
                partners[i].syncStatus = HaSyncStatus.Synchronized;
                partners[i].syncPercent = 100;
                progress?.Invoke((i + 1) * 100 / partners.Count);
            }
        }

        public void MarkSynchronized(string deviceName)
        {
            SyncHaDevice(deviceName, HaSyncType.MarkSynchronized, null, null);
        }

        public void SetSyncPriority(string deviceName, uint syncTrafficShare)
        {
            GetHaDevice(deviceName).syncTrafficShare = syncTrafficShare;
        }

        public void SwitchMaintenanceMode(string deviceName, bool state, bool force, out ulong idCmd)
        {
            GetHaDevice(deviceName).maintenanceMode = state ? HaMnModeStatus.Enabled : HaMnModeStatus.Disabled;
            idCmd = (ulong)++_node.LastId;
        }

        public void IsCompletedSwitchMaintenanceMode(string deviceName, ulong idCmd, out bool completed)
        {
            GetHaDevice(deviceName);
            completed = idCmd <= (ulong)_node.LastId;
        }

        public void ResizeDevice(string deviceName, ulong newSize)
        {
            var device = GetDevice(deviceName);
            var image = (ImgDevice)GetDevice(device.storage);
            using (var file = new FileStream(image.file, FileMode.Open))
            {
                file.SetLength((long)newSize);
            }
            image.Size = device.Size = newSize;
        }

        public void RemoveDevice(string deviceName, bool removeData)
        {
            var device = GetDevice(deviceName);
            if (_node.Devices.Any(d => d != device && d.storage == deviceName))
            {
                throw new Exception($"Device '{deviceName}' is in use.");
            }
            _node.Devices.Remove(device);
            foreach (var target in _node.Targets)
            {
                target.devices = target.devices.Where(d => d != deviceName).ToArray();
            }
            if (device is HaDevice haDevice)
            {
                haDevice.Partners.ForEach(partner => RemovePartnerSide(partner, removeData));
                if (device.storage != null)
                {
                    RemoveDevice(device.storage, removeData);
                }
            }
            else if (removeData)
            {
                File.Delete(((ImgDevice)device).file);
            }
        }

        public Target CreateTarget(string alias)
        {
            if (FindTarget(alias) != null)
            {
                throw new Exception($"Target '{alias}' already exists.");
            }
            var target = new Target { id = NextId("target"), alias = alias, name = $"{IqnPrefix}{_host}-{alias}".ToLower() };
            _node.Targets.Add(target);
            return target;
        }

        public void RemoveTarget(string name)
        {
            var target = GetTarget(name);
            foreach (var device in _node.Devices.Where(d => d.targetName == target.name))
            {
                device.targetName = null;
            }
            _node.Targets.Remove(target);
            _node.Sessions.Remove(target.name);
        }

        public void AttachDevice(string target, string deviceName)
        {
            var found = GetTarget(target);
            GetDevice(deviceName).targetName = found.name;
            found.devices = found.devices.Append(deviceName).ToArray();
        }

        public void DetachDevice(string target, string deviceName)
        {
            var found = GetTarget(target);
            GetDevice(deviceName).targetName = null;
            found.devices = found.devices.Where(d => d != deviceName).ToArray();
        }

        public string[] GetTargetSessions(string target)
        {
            return Sessions(GetTarget(target).name).ToArray();
        }

        public void DisconnectInitiator(string target, string initiator)
        {
            Sessions(GetTarget(target).name).RemoveAll(s => s == initiator);
        }

        public void AddChap(string target, string nameLocal, string secretLocal, string namePeer, string secretPeer)
        {
            _node.Chaps.Add(new Chap { id = NextId("chap"), target = GetTarget(target).name, nameLocal = nameLocal, SecretLocal = secretLocal, namePeer = namePeer, SecretPeer = secretPeer });
        }

        public void RemoveChap(string id)
        {
            _node.Chaps.Remove(_node.Chaps.FirstOrDefault(c => c.id == id) ?? throw new Exception($"CHAP '{id}' not found."));
        }

        public void AddAclRecord(string name, string[] sources, string[] destinations, AclScope scope, AclAction action, int seq, string[] targets)
        {
            var record = new AclRecord { id = NextId("acl"), name = name, sources = sources, destinations = destinations, action = action, targets = targets };
            _node.AclRecords.Insert(Math.Clamp(seq, 0, _node.AclRecords.Count), record);
        }

        public void UpdateAclRecord(string id, AclScope scope, string name, string[] sources, string[] destinations, AclAction action, string[] targets)
        {
            var record = GetAclRecord(id);
            (record.name, record.sources, record.destinations, record.action, record.targets) = (name, sources, destinations, action, targets);
        }

        public void RemoveAclRecord(string id, AclScope scope)
        {
            _node.AclRecords.Remove(GetAclRecord(id));
        }

        private string NextId(string kind) => $"{kind}{++_node.LastId}";

        private List<string> Sessions(string targetName)
        {
            if (!_node.Sessions.TryGetValue(targetName, out var sessions))
            {
                _node.Sessions[targetName] = sessions = new List<string>();
            }
            return sessions;
        }

        private Target FindTarget(string nameOrAlias) => _node.Targets.FirstOrDefault(t => t.name == nameOrAlias || t.alias == nameOrAlias);

        private Target GetTarget(string nameOrAlias) => FindTarget(nameOrAlias) ?? throw new Exception($"Target '{nameOrAlias}' not found.");

        private Device GetDevice(string name) => _node.Devices.FirstOrDefault(d => d.name == name) ?? throw new Exception($"Device '{name}' not found.");

        private HaDevice GetHaDevice(string name) => GetDevice(name) as HaDevice ?? throw new Exception($"Device '{name}' is not an HA device.");

        private static HaPartner GetPartner(HaDevice device, string target) =>
            device.Partners.FirstOrDefault(p => p.target == target) ?? throw new Exception($"'{target}' is not a partner of '{device.name}'.");

        private AclRecord GetAclRecord(string id) => _node.AclRecords.FirstOrDefault(r => r.id == id) ?? throw new Exception($"ACL record '{id}' not found.");
    }
}
