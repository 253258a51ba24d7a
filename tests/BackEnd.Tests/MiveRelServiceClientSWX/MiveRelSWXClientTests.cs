/*
 * Exercises the SWX storage client against nodes on this machine. Each test builds nodes with
 * their own port, loopback address and folder under a temporary directory, reaches them through
 * clients built with the same login and password, and checks disks, HA partners, CHAP and ACL
 * records, interfaces, licence and credential errors by reading the results back. Ports come from
 * one static counter shared by all nodes, and Dispose deletes the whole temporary folder with
 * every node folder and image in it.
 */
using System.Net;
using System.Security.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Exceptions;
using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SWX;
using MiverelFailoverType = swx.swapi.HaFailoverType;
using MiverelHaNodeType = swx.swapi.HaNodeType;

namespace BackEnd.Tests.MiveRelServiceClientSWX
{
    /// <summary>
    /// xUnit creates one instance of this class per test and disposes it afterwards, so each test
    /// gets its own temporary folder and loses it at the end.
    /// </summary>
    public class MiveRelSWXClientTests : IDisposable
    {
        private const string Login = "admin", Password = "secret";
        /// <summary>
        /// Start of the port counter; the first node gets 3301 because Interlocked.Increment
        /// returns the value after incrementing.
        /// </summary>
        private static int _lastPort = 3300;
        /// <summary>
        /// Created under the system temp directory with a swx- prefix; node folders and disk images
        /// go here.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("swx-").FullName;

        /// <summary>
        /// Client settings with the loopback address, the test credentials and short timeouts;
        /// tests override Ip, Port, Login or Password through init.
        /// </summary>
        private class Settings : IMiveRelClientSettings
        {
            public string Ip { get; init; } = "127.0.0.1";
            public int Port { get; init; }
            public string Login { get; init; } = MiveRelSWXClientTests.Login;
            public string Password { get; init; } = MiveRelSWXClientTests.Password;
            public ILogger Logger => NullLogger.Instance;
            /// <summary>
            /// Send and receive wait at most 5 seconds, long-running operations at most 30.
            /// </summary>
            public uint SendTimeoutInSec => 5;
            public uint ReceiveTimeoutInSec => 5;
            public uint LongRunningOperationTimeoutInSec => 30;
        }

        /// <summary>
        /// The recursive delete also removes node folders and any images a test left behind.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        // A node on this machine (a loopback address of its own, its own port and folder).
        private MiverelStorageNodeParam Node(int priority, string ip = "127.0.0.1", bool witness = false)
        {
            var interfaces = new List<MiverelInterface>
            {
                new MiverelInterface { Ip = "127.0.0.1", Type = SyncInterfaceType.Synchronization },
                new MiverelInterface { Ip = "127.0.0.1", Type = SyncInterfaceType.Heartbeat }
            };
            // The same connection object serves for links both to and from partners.
            var connection = new MiverelPartnerConnection { Ip = ip, Interfaces = interfaces };
            // Each node takes the next port, and Interlocked keeps two concurrent calls from
            // getting the same one.
            var port = Interlocked.Increment(ref _lastPort);
            // The node folder is named after its port, e.g. a subfolder 3301 of the temp folder,
            // so no two nodes share a folder.
            return new MiverelStorageNodeParam
            {
                Ip = ip, Port = port, Login = Login, Password = Password, Priority = priority,
                Path = Directory.CreateDirectory(Path.Combine(_folder, port.ToString())).FullName, Witness = witness, SyncInterfaces = interfaces,
                ConnectionsToPartners = { connection }, ConnectionsFromPartners = { connection }
            };
        }

        /// <summary>
        /// A client needs only the node's address and port; login and password come from the
        /// Settings defaults.
        /// </summary>
        private static MiveRelSWXClient Client(MiverelStorageNode node) => new MiveRelSWXClient(new Settings { Ip = node.Ip, Port = node.Port });

        /// <summary>
        /// Adds a 1 MiB disk (1L &lt;&lt; 20 = 1,048,576 bytes) with no cache on the given node
        /// alone and returns the client that made it.
        /// </summary>
        private MiveRelSWXClient SimpleDisk(MiverelStorageNodeParam node, string name)
        {
            var client = Client(node);
            client.AddDiskDevice(name, _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            return client;
        }

        /// <summary>
        /// Goes through a plain disk's life on one node: creation with write-back cache, listing,
        /// growing, shrinking and full removal, then removal of a device alone.
        /// </summary>
        [Fact]
        public void DiskOnOneNodeIsListedResizedAndRemoved()
        {
            var node = Node(1);
            var client = Client(node);
            // 5L << 30 is 5 GiB, 5 × 1,073,741,824 = 5,368,709,120 bytes.
            var fiveGiB = 5L << 30;

            var info = client.AddDiskDevice("Disk1", _folder, fiveGiB, new[] { node }, CacheMode.WriteBack, 16, BlockSize._4096);

            var device = Assert.Single(client.GetDevices());
            // The cache size is passed as 16 and read back as 16UL << 20 = 16,777,216, i.e. given
            // in MiB and listed in bytes.
            Assert.Equal(("Disk1", fiveGiB, 4096, "writeBack", 16UL << 20), (device.Name, device.Size, device.SectorSize, device.CacheMode, device.CacheSize));
            // A disk on a single node is not HA, so its HA node type and failover type are none.
            Assert.Equal((false, MiverelHaNodeType.none, MiverelFailoverType.none), (device.IsHaDevice, device.HaNodeType, device.FailoverType));
            var target = Assert.Single(client.GetTargets());
            Assert.Equal(("Disk1", "Disk1", "127.0.0.1"), (target.Alias, target.Device.Name, target.NodeIp));
            // The IQN returned by AddDiskDevice is the name of the listed target.
            Assert.Equal(target.Name, Assert.Single(info.DevicesConnectionConfig).TargetIQN);
            Assert.Equal(target.Name, Assert.Single(client.GetStorageInfo().Targets).Name);

            var identity = new MiverelDeviceIdentity { DeviceName = info.DeviceName, DeviceSerial = info.DeviceSerial };
            Assert.True(client.ExtendSizeDisk(6L << 30, identity));
            // Extending changes the image file length itself, here to 6 GiB.
            Assert.Equal(6L << 30, new FileInfo(device.FilePath).Length);
            Assert.True(client.ShrinkSizeDisk(1L << 30, identity));
            Assert.Equal(1L << 30, Assert.Single(client.GetDevices()).Size);

            // With true, RemoveStorage removes the target, the device and the image file.
            Assert.True(client.RemoveStorage("Disk1", true));
            Assert.Empty(client.GetTargets());
            Assert.Empty(client.GetDevices());
            Assert.False(File.Exists(device.FilePath));

            client.AddDiskDevice("Disk2", _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            // RemoveDevice removes only the device and leaves its target behind with a null
            // Device.
            Assert.True(client.RemoveDevice("Disk2"));
            Assert.Null(Assert.Single(client.GetTargets()).Device);
        }

        /// <summary>
        /// HA disks: a two-node disk created through the main node, then a three-node disk with a
        /// witness, each checked from every node's side.
        /// </summary>
        [Fact]
        public void HaDiskOnTwoNodesAndWithWitness()
        {
            var main = Node(1);
            var client = Client(main);
            // The partner uses its own loopback address 127.0.0.2.
            var partnerNode = Node(2, "127.0.0.2");

            // The path is null here, and images land in each node's own Path, as the partner's
            // Ha1.img shows; the partner is listed before main, yet main is the node the client
            // talks to.
            var info = client.AddDiskDevice("Ha1", null, 1L << 20, new[] { partnerNode, main }, CacheMode.None, 0);
            // Main holds exactly one non-HA device, the one beneath the HA device, and removing it
            // on its own must throw.
            Assert.ThrowsAny<Exception>(() => client.RemoveDevice(client.GetDevices().Single(d => !d.IsHaDevice).Name));

            var target = Assert.Single(client.GetTargets());
            Assert.Equal("Ha1", info.TargetAlias);
            // The connection config lists the main target first, then the partner's IQN, which
            // ends in the partner address and the lower-cased alias.
            Assert.Equal(new[] { target.Name, "iqn.2008-08.com.mellavan:127.0.0.2-ha1" }, info.DevicesConnectionConfig.Select(c => c.TargetIQN));
            // Two nodes give replication factor 2, ForceSingle failover and a PartnerDevice node
            // type; status 1 is the synchronized value that MarkSynchronized sets in the next
            // test.
            Assert.Equal((true, 2, MiverelFailoverType.ForceSingle, MiverelHaNodeType.PartnerDevice, 1),
                (target.Device.IsHaDevice, target.Device.ReplicationFactor, target.Device.FailoverType, target.Device.HaNodeType, target.Device.SyncStatus));
            var partner = Assert.Single(target.Partners);
            Assert.Equal(("127.0.0.2", "ha1", target.Name), (partner.NodeIp, partner.Alias, Assert.Single(partner.Partners).Name));
            // Partner interfaces come back heartbeat first, although the node listed the
            // synchronization interface first.
            Assert.Equal(new[] { SyncInterfaceType.Heartbeat, SyncInterfaceType.Synchronization }, partner.Interfaces.Select(i => i.Type));
            Assert.Equal(0, target.Sessions);
            // No initiator sessions are counted, yet there is one session-and-ACL entry, and it is
            // the partner's own session.
            Assert.True(Assert.Single(target.SessionAndACLs).IsPartnerSession);

            // The partner node holds its side: an image of the same size and the HA device behind the partner target.
            var onPartner = Client(partnerNode);
            var partnerTarget = Assert.Single(onPartner.GetTargets());
            Assert.Equal((partner.Name, "Ha1", 1L << 20, target.Name), (partnerTarget.Name, partnerTarget.Alias, partnerTarget.Device.Size, Assert.Single(partnerTarget.Partners).Name));
            // On the partner, the plain device and the HA device both use Ha1.img in its folder;
            // Order sorts the tuples so false comes before true.
            Assert.Equal(new[] { (false, Path.Combine(partnerNode.Path, "Ha1.img")), (true, Path.Combine(partnerNode.Path, "Ha1.img")) },
                onPartner.GetDevices().Select(d => (d.IsHaDevice, d.FilePath)).Order());

            var witnessNode = Node(3, "127.0.0.3", witness: true);
            client.AddDiskDevice("Ha-2-x", null, 1L << 20, new[] { main, witnessNode, partnerNode }, CacheMode.None, 0);

            var withWitness = client.GetTargets().Single(t => t.Alias == "Ha-2-x");
            // Three nodes give replication factor 3 and NodeMajority failover.
            Assert.Equal((3, MiverelFailoverType.NodeMajority), (withWitness.Device.ReplicationFactor, withWitness.Device.FailoverType));
            // The data partner is a PartnerDevice and the witness a NeighborDevice, in that order,
            // although the witness was listed before the partner.
            Assert.Equal(new[] { MiverelHaNodeType.PartnerDevice, MiverelHaNodeType.NeighborDevice }, withWitness.Partners.Select(p => p.Device.HaNodeType));
            Assert.Equal(new[] { ("127.0.0.2", "ha-2-x"), ("127.0.0.3", "ha-2-x") }, withWitness.Partners.Select(p => (p.NodeIp, p.Alias)));
            var witnessDevice = Assert.Single(Client(witnessNode).GetDevices());
            // The witness holds only an HA device with no image file.
            Assert.Equal((true, MiverelHaNodeType.NeighborDevice, null), (witnessDevice.IsHaDevice, witnessDevice.HaNodeType, witnessDevice.FilePath));
            // The partner now has one target for each of the two HA disks.
            Assert.Equal(2, onPartner.GetTargets().Count());

            // Removing the witnessed disk clears it from the witness and the partner and deletes
            // the partner's image, while Ha1 stays.
            Assert.True(client.RemoveStorage("Ha-2-x", true));
            Assert.Empty(Client(witnessNode).GetTargets());
            Assert.Equal("Ha1", Assert.Single(onPartner.GetTargets()).Alias);
            Assert.False(File.Exists(Path.Combine(partnerNode.Path, "Ha-2-x.img")));
        }

        /// <summary>
        /// Turns a plain disk into HA by adding partners one at a time, then syncs, sets priority
        /// and maintenance mode, sets CHAP toward a partner and removes that partner.
        /// </summary>
        [Fact]
        public void HaPartnersAreAddedSynchronizedPrioritizedAndRemoved()
        {
            var main = Node(1);
            var client = SimpleDisk(main, "Disk1");
            var imageId = Assert.Single(client.GetDevices()).DeviceId;

            // AddPartner takes the id of the existing device, not its name.
            var device = client.AddPartner(imageId, main, new[] { Node(2, "127.0.0.2") });
            // A new partner starts at sync status 3, which MarkSynchronized below turns into 1.
            Assert.Equal((true, 2, 3), (device.IsHaDevice, device.ReplicationFactor, device.SyncStatus));
            var partner = Assert.Single(client.GetHaPartners(device.Name));
            // The partner target ends in the partner address and the lower-cased device name.
            Assert.Equal(("iqn.2008-08.com.mellavan:127.0.0.2-disk1", 3), (partner.Target, partner.SyncStatus));
            Assert.Equal(SyncInterfaceType.Heartbeat, Assert.Single(partner.HeartbeatInterfaces).Type);
            Assert.Equal(SyncInterfaceType.Synchronization, Assert.Single(partner.SyncInterfaces).Type);

            client.MarkSynchronized(device.Name);
            Assert.Equal(1, client.GetDevices().Single(d => d.IsHaDevice).SyncStatus);

            var third = Node(3, "127.0.0.3");
            // The third node's target name is set by the caller and later used to address this
            // partner.
            third.TargetName = "iqn.2008-08.com.mellavan:127.0.0.3-disk1";
            // AddPartner now gets the HA device's own id, and replication grows to 3.
            device = client.AddPartner(device.DeviceId, main, new[] { third });
            Assert.Equal(3, device.ReplicationFactor);
            var progress = new List<int>();
            // A full sync reports progress through the callback, which must receive exactly 50 and
            // then 100.
            client.SyncHaDevice(device.Name, MiverelHaSyncType.Full, null, progress.Add);
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.All(client.GetHaPartners(device.Name), p => Assert.Equal(1, p.SyncStatus));

            // Share values map to priorities: 30 gives low, 70 high and 50 normal.
            foreach (var (share, priority) in new[] { (30, MiverelSyncPriority.low), (70, MiverelSyncPriority.high), (50, MiverelSyncPriority.normal) })
            {
                client.SetSyncPriority(device.Name, share);
                Assert.Equal(priority, client.GetDevices().Single(d => d.IsHaDevice).SyncPriority);
            }

            client.SwitchMaintenanceMode(device.Name, true, false);
            Assert.True(client.GetDevices().Single(d => d.IsHaDevice).MaintenanceMode);

            // Bidirectional CHAP toward the third partner leaves its target in place.
            client.SetHaAuthParams(device.Name, third.TargetName, MiverelAuthTypeChap.Bidirectional, "local", "secret12", "peer", "secret34");
            Assert.Single(Client(third).GetTargets());
            // Removing the third partner by target name leaves only the first partner and deletes
            // the target on the third node.
            client.RemoveHaPartner(device.Name, new[] { third.TargetName });
            Assert.Equal(partner.Target, Assert.Single(client.GetHaPartners(device.Name)).Target);
            Assert.Empty(Client(third).GetTargets());
        }

        /// <summary>
        /// CHAP records and ACLs on the target of a plain disk, each added, checked and removed.
        /// </summary>
        [Fact]
        public void ChapsAndAclsAreAddedUpdatedAndRemoved()
        {
            var client = SimpleDisk(Node(1), "Disk1");
            var targetName = Assert.Single(client.GetTargets()).Name;
            const string initiator = "iqn.1991-05.com.example:host1";

            client.AddChap(targetName, "local", "secret123456");
            // Chaps lists the records, and the one just added is tied to the target by its name.
            var chap = Assert.Single(client.Chaps);
            Assert.Equal((targetName, "local"), (chap.Target, chap.NameLocal));
            client.RemoveChap(chap.Id);
            Assert.Empty(client.Chaps);

            // A deny ACL shows up among the target's session-and-ACL entries with status Denied.
            client.AddDenyACL(targetName, initiator);
            var acl = Assert.Single(Assert.Single(client.GetTargets()).SessionAndACLs);
            Assert.Equal((SessionAndACLType.ACL, SessionStatus.Denied, initiator), (acl.Type, acl.Status, acl.Initiator));
            // UpdateACL with true switches the entry to Allowed.
            client.UpdateACL(acl.Id, true);
            Assert.Equal(SessionStatus.Allowed, Assert.Single(Assert.Single(client.GetTargets()).SessionAndACLs).Status);
            client.RemoveACL(acl.Id);
            Assert.Empty(Assert.Single(client.GetTargets()).SessionAndACLs);
        }

        /// <summary>
        /// Node network interfaces, IP aliases, the storage pool path and the free space it
        /// reports.
        /// </summary>
        [Fact]
        public void NodeInterfacesAliasesFreeSpaceAndStoragePoolPath()
        {
            var node = Node(1);
            var client = Client(node);

            // Loopback is listed with an 8-bit mask and port 3260.
            var loopback = Assert.Single(client.GetMiverelNodeInterfaces(), i => i.IpAddress == "127.0.0.1");
            Assert.Equal(("255.0.0.0", 3260), (loopback.SubnetMask, loopback.Port));
            // Aliases leave out loopback and link-local 169.254 addresses.
            Assert.DoesNotContain(client.GetStorageNodeIpAliases(), a => a.IpAddress == "127.0.0.1" || a.IpAddress.StartsWith("169.254."));

            // SetStoragePoolPath returns the path it set.
            Assert.Equal(_folder, client.SetStoragePoolPath(_folder));
            var space = client.GetMiverelNodeFreeSpace();
            Assert.Equal((_folder, Dns.GetHostName()), (space.StoragePool.StoragePoolPath, space.StoragePool.HostName));
            // Pool size equals the total size of the drive that holds the folder.
            Assert.Equal(new DriveInfo(_folder).TotalSize, space.StoragePool.Size);
            Assert.True(space.AvailableCacheSizeMb0 > 0);

            // Disks in the pool lie on the same drive, which is counted once.
            client.AddDiskDevice("Disk1", _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            client.AddDiskDevice("Disk2", _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            Assert.Equal(new DriveInfo(_folder).TotalSize, client.GetMiverelNodeFreeSpace().StoragePool.Size);
        }

        /// <summary>
        /// No licence is installed on a test node; setting one from a missing key file fails, and
        /// reading it fails with a message naming the file.
        /// </summary>
        [Fact]
        public void LicenceIsNotInstalledAndCannotBeSet()
        {
            var client = Client(Node(1));

            var license = client.GetStorageNodeLicenseInfo();
            Assert.True(license.LicenseNotInstalled);
            Assert.Equal((0, (DateTime?)null, ""), (license.ActiveLicenseCount, license.ExpirationDate, license.LicensedPlugins));
            Assert.ThrowsAny<Exception>(() => client.SetLicense(Path.Combine(_folder, "key.swk")));
            Assert.Contains("key.swk", Assert.Throws<MiveRelClientException>(() => client.GetLicenseFileInfo(Path.Combine(_folder, "key.swk"))).Message);
            // RemoveLicense reports success even with nothing installed.
            Assert.True(client.RemoveLicense());
            Assert.True(client.GetStorageNodeLicenseInfo().LicenseNotInstalled);
        }

        /// <summary>
        /// An empty password fails in the client with a fixed message, while a wrong one fails on
        /// the connection.
        /// </summary>
        [Fact]
        public void CredentialsAreCheckedBeforeAndByTheConnection()
        {
            var node = Node(1);
            var empty = new MiveRelSWXClient(new Settings { Port = node.Port, Password = "" });
            Assert.Equal("Password is empty.", Assert.Throws<InvalidCredentialException>(() => empty.GetDevices()).Message);

            // A call with the right credentials succeeds first, so the failure below comes from
            // the password alone.
            Client(node).GetDevices();
            var wrong = new MiveRelSWXClient(new Settings { Port = node.Port, Password = "other" });
            Assert.Throws<InvalidCredentialException>(() => wrong.GetTargets());
        }

        /// <summary>
        /// Unknown names: removals return false, while the other calls throw.
        /// </summary>
        [Fact]
        public void UnknownDeviceOrTargetIsReported()
        {
            var main = Node(1);
            var client = Client(main);

            Assert.False(client.RemoveStorage("none", true));
            Assert.False(client.RemoveDevice("none"));
            // Unlike the removals, AddPartner reports an unknown device by throwing.
            Assert.Equal("Device not found", Assert.Throws<MiveRelClientException>(() => client.AddPartner("none", main, new[] { Node(2) })).Message);
            Assert.ThrowsAny<Exception>(() => client.GetHaPartners("none"));
            Assert.ThrowsAny<Exception>(() => client.AddChap("none", "local", "secret123456"));
        }
    }
}
