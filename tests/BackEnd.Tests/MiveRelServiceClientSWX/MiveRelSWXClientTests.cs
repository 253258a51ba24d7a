using System.Net;
using System.Reflection;
using System.Security.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Exceptions;
using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SWX;

namespace BackEnd.Tests.MiveRelServiceClientSWX
{
    public class MiveRelSWXClientTests : IDisposable
    {
        private const string Login = "admin", Password = "secret";
        private static int _lastPort = 3300;
        private readonly string _folder = Directory.CreateTempSubdirectory("swx-").FullName;

        private class Settings : IMiveRelClientSettings
        {
            public string Ip { get; init; } = "127.0.0.1";
            public int Port { get; init; }
            public string Login { get; init; } = MiveRelSWXClientTests.Login;
            public string Password { get; init; } = MiveRelSWXClientTests.Password;
            public ILogger Logger => NullLogger.Instance;
            public uint SendTimeoutInSec => 5;
            public uint ReceiveTimeoutInSec => 5;
            public uint LongRunningOperationTimeoutInSec => 30;
        }

        public void Dispose() => Directory.Delete(_folder, true);

        // A node on this machine; "localhost" gives a partner an IQN of its own.
        private MiverelStorageNodeParam Node(int priority, string ip = "127.0.0.1", bool witness = false)
        {
            var interfaces = new List<MiverelInterface>
            {
                new MiverelInterface { Ip = "127.0.0.1", Type = SyncInterfaceType.Synchronization },
                new MiverelInterface { Ip = "127.0.0.1", Type = SyncInterfaceType.Heartbeat }
            };
            var connection = new MiverelPartnerConnection { Ip = ip, Interfaces = interfaces };
            return new MiverelStorageNodeParam
            {
                Ip = ip, Port = Interlocked.Increment(ref _lastPort), Login = Login, Password = Password, Priority = priority,
                Path = _folder, Witness = witness, SyncInterfaces = interfaces,
                ConnectionsToPartners = { connection }, ConnectionsFromPartners = { connection }
            };
        }

        private static MiveRelSWXClient Client(MiverelStorageNode node) => new MiveRelSWXClient(new Settings { Ip = node.Ip, Port = node.Port });

        private MiveRelSWXClient SimpleDisk(MiverelStorageNodeParam node, string name)
        {
            var client = Client(node);
            client.AddDiskDevice(name, _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            return client;
        }

        [Fact]
        public void DiskOnOneNodeIsListedResizedAndRemoved()
        {
            var node = Node(1);
            var client = Client(node);
            var fiveGiB = 5L << 30;

            var info = client.AddDiskDevice("Disk1", _folder, fiveGiB, new[] { node }, CacheMode.WriteBack, 16, BlockSize._4096);

            var device = Assert.Single(client.GetDevices());
            Assert.Equal(("Disk1", fiveGiB, 4096, "writeBack", 16UL << 20), (device.Name, device.Size, device.SectorSize, device.CacheMode, device.CacheSize));
            Assert.Equal((false, MiverelHaNodeType.none, MiverelFailoverType.none), (device.IsHaDevice, device.HaNodeType, device.FailoverType));
            var target = Assert.Single(client.GetTargets());
            Assert.Equal(("Disk1", "Disk1", "127.0.0.1"), (target.Alias, target.Device.Name, target.NodeIp));
            Assert.Equal(target.Name, Assert.Single(info.DevicesConnectionConfig).TargetIQN);
            Assert.Equal(target.Name, Assert.Single(client.GetStorageInfo().Targets).Name);

            var identity = new MiverelDeviceIdentity { DeviceName = info.DeviceName, DeviceSerial = info.DeviceSerial };
            Assert.True(client.ExtendSizeDisk(6L << 30, identity));
            Assert.Equal(6L << 30, new FileInfo(device.FilePath).Length);
            Assert.True(client.ShrinkSizeDisk(1L << 30, identity));
            Assert.Equal(1L << 30, Assert.Single(client.GetDevices()).Size);

            Assert.True(client.RemoveStorage("Disk1", true));
            Assert.Empty(client.GetTargets());
            Assert.Empty(client.GetDevices());
            Assert.False(File.Exists(device.FilePath));

            client.AddDiskDevice("Disk2", _folder, 1L << 20, new[] { node }, CacheMode.None, 0);
            Assert.True(client.RemoveDevice("Disk2"));
            Assert.Null(Assert.Single(client.GetTargets()).Device);
        }

        [Fact]
        public void HaDiskOnTwoNodesAndWithWitness()
        {
            var main = Node(1);
            var client = Client(main);

            var info = client.AddDiskDevice("Ha1", null, 1L << 20, new[] { Node(2, "localhost"), main }, CacheMode.None, 0);

            var target = Assert.Single(client.GetTargets());
            Assert.Equal("Ha1", info.TargetAlias);
            Assert.Equal(new[] { target.Name, "iqn.2008-08.com.mellavan:localhost-ha1" }, info.DevicesConnectionConfig.Select(c => c.TargetIQN));
            Assert.Equal((true, 2, MiverelFailoverType.ForceSingle, MiverelHaNodeType.PartnerDevice, 1),
                (target.Device.IsHaDevice, target.Device.ReplicationFactor, target.Device.FailoverType, target.Device.HaNodeType, target.Device.SyncStatus));
            var partner = Assert.Single(target.Partners);
            Assert.Equal(("localhost", "ha1", target.Name), (partner.NodeIp, partner.Alias, Assert.Single(partner.Partners).Name));
            Assert.Equal(new[] { SyncInterfaceType.Heartbeat, SyncInterfaceType.Synchronization }, partner.Interfaces.Select(i => i.Type));
            Assert.Equal(0, target.Sessions);
            Assert.True(Assert.Single(target.SessionAndACLs).IsPartnerSession);

            client.AddDiskDevice("Ha2", null, 1L << 20, new[] { main, Node(3, witness: true), Node(2, "localhost") }, CacheMode.None, 0);

            var withWitness = client.GetTargets().Single(t => t.Alias == "Ha2");
            Assert.Equal((3, MiverelFailoverType.NodeMajority), (withWitness.Device.ReplicationFactor, withWitness.Device.FailoverType));
            Assert.Equal(new[] { MiverelHaNodeType.PartnerDevice, MiverelHaNodeType.NeighborDevice }, withWitness.Partners.Select(p => p.Device.HaNodeType));
            Assert.Equal(new[] { "localhost", "127.0.0.1" }, withWitness.Partners.Select(p => p.NodeIp));
        }

        [Fact]
        public void HaPartnersAreAddedSynchronizedPrioritizedAndRemoved()
        {
            var main = Node(1);
            var client = SimpleDisk(main, "Disk1");
            var imageId = Assert.Single(client.GetDevices()).DeviceId;

            var device = client.AddPartner(imageId, main, new[] { Node(2, "localhost") });
            Assert.Equal((true, 2, 3), (device.IsHaDevice, device.ReplicationFactor, device.SyncStatus));
            var partner = Assert.Single(client.GetHaPartners(device.Name));
            Assert.Equal(("iqn.2008-08.com.mellavan:localhost-disk1", 3), (partner.Target, partner.SyncStatus));
            Assert.Equal(SyncInterfaceType.Heartbeat, Assert.Single(partner.HeartbeatInterfaces).Type);
            Assert.Equal(SyncInterfaceType.Synchronization, Assert.Single(partner.SyncInterfaces).Type);

            client.MarkSynchronized(device.Name);
            Assert.Equal(1, client.GetDevices().Single(d => d.IsHaDevice).SyncStatus);

            var third = Node(3);
            third.TargetName = "iqn.2008-08.com.mellavan:127.0.0.1-disk1";
            device = client.AddPartner(device.DeviceId, main, new[] { third });
            Assert.Equal(3, device.ReplicationFactor);
            var progress = new List<int>();
            client.SyncHaDevice(device.Name, MiverelHaSyncType.Full, null, progress.Add);
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.All(client.GetHaPartners(device.Name), p => Assert.Equal(1, p.SyncStatus));

            foreach (var (share, priority) in new[] { (30, MiverelSyncPriority.low), (70, MiverelSyncPriority.high), (50, MiverelSyncPriority.normal) })
            {
                client.SetSyncPriority(device.Name, share);
                Assert.Equal(priority, client.GetDevices().Single(d => d.IsHaDevice).SyncPriority);
            }

            client.SwitchMaintenanceMode(device.Name, true, false);
            Assert.True(client.GetDevices().Single(d => d.IsHaDevice).MaintenanceMode);

            client.SetHaAuthParams(device.Name, third.TargetName, MiverelAuthTypeChap.Bidirectional, "local", "secret12", "peer", "secret34");
            client.RemoveHaPartner(device.Name, new[] { third.TargetName });
            Assert.Equal(partner.Target, Assert.Single(client.GetHaPartners(device.Name)).Target);
        }

        [Fact]
        public void ChapsAndAclsAreAddedUpdatedAndRemoved()
        {
            var client = SimpleDisk(Node(1), "Disk1");
            var targetName = Assert.Single(client.GetTargets()).Name;
            const string initiator = "iqn.1991-05.com.example:host1";

            client.AddChap(targetName, "local", "secret123456");
            var chap = Assert.Single(client.Chaps);
            Assert.Equal((targetName, "local"), (chap.Target, chap.NameLocal));
            client.RemoveChap(chap.Id);
            Assert.Empty(client.Chaps);

            client.AddDenyACL(targetName, initiator);
            var acl = Assert.Single(Assert.Single(client.GetTargets()).SessionAndACLs);
            Assert.Equal((SessionAndACLType.ACL, SessionStatus.Denied, initiator), (acl.Type, acl.Status, acl.Initiator));
            client.UpdateACL(acl.Id, true);
            Assert.Equal(SessionStatus.Allowed, Assert.Single(Assert.Single(client.GetTargets()).SessionAndACLs).Status);
            client.RemoveACL(acl.Id);
            Assert.Empty(Assert.Single(client.GetTargets()).SessionAndACLs);
        }

        [Fact]
        public void NodeInterfacesAliasesFreeSpaceAndStoragePoolPath()
        {
            var client = Client(Node(1));

            var loopback = Assert.Single(client.GetMiverelNodeInterfaces(), i => i.IpAddress == "127.0.0.1");
            Assert.Equal(("255.0.0.0", 3260), (loopback.SubnetMask, loopback.Port));
            Assert.DoesNotContain(client.GetStorageNodeIpAliases(), a => a.IpAddress == "127.0.0.1" || a.IpAddress.StartsWith("169.254."));

            Assert.Equal(_folder, client.SetStoragePoolPath(_folder));
            var space = client.GetMiverelNodeFreeSpace();
            Assert.Equal((_folder, Dns.GetHostName()), (space.StoragePool.StoragePoolPath, space.StoragePool.HostName));
            Assert.Equal(new DriveInfo(_folder).TotalSize, space.StoragePool.Size);
            Assert.True(space.AvailableCacheSizeMb0 > 0);
        }

        [Fact]
        public void LicenceIsNotInstalledAndCannotBeSet()
        {
            var client = Client(Node(1));

            var license = client.GetStorageNodeLicenseInfo();
            Assert.True(license.LicenseNotInstalled);
            Assert.Equal((0, (DateTime?)null, ""), (license.ActiveLicenseCount, license.ExpirationDate, license.LicensedPlugins));
            Assert.ThrowsAny<Exception>(() => client.SetLicense(Path.Combine(_folder, "key.swk")));
            Assert.Contains("key.swk", Assert.Throws<MiveRelClientException>(() => client.GetLicenseFileInfo(Path.Combine(_folder, "key.swk"))).Message);
            Assert.True(client.RemoveLicense());
            Assert.True(client.GetStorageNodeLicenseInfo().LicenseNotInstalled);
        }

        [Fact]
        public void ExpirationDateIsParsedFromTheDateBeforeTheFirstSpace()
        {
            var convert = typeof(MiveRelSWXClient).GetMethod("ConvertExpirationDate", BindingFlags.NonPublic | BindingFlags.Instance);
            var client = Client(Node(1));

            Assert.Equal(new DateTime(2027, 3, 1), convert.Invoke(client, new object[] { "2027-03-01 23:59:59" }));
            Assert.Equal(DateTime.MinValue, convert.Invoke(client, new object[] { "03/01/2027" }));
            Assert.Null(convert.Invoke(client, new object[] { "" }));
        }

        [Fact]
        public void CredentialsAreCheckedBeforeAndByTheConnection()
        {
            var node = Node(1);
            var empty = new MiveRelSWXClient(new Settings { Port = node.Port, Password = "" });
            Assert.Equal("Password is empty.", Assert.Throws<InvalidCredentialException>(() => empty.GetDevices()).Message);

            Client(node).GetDevices();
            var wrong = new MiveRelSWXClient(new Settings { Port = node.Port, Password = "other" });
            Assert.Throws<InvalidCredentialException>(() => wrong.GetTargets());
        }

        [Fact]
        public void UnknownDeviceOrTargetIsReported()
        {
            var main = Node(1);
            var client = Client(main);

            Assert.False(client.RemoveStorage("none", true));
            Assert.False(client.RemoveDevice("none"));
            Assert.Equal("Device not found", Assert.Throws<MiveRelClientException>(() => client.AddPartner("none", main, new[] { Node(2) })).Message);
            Assert.ThrowsAny<Exception>(() => client.GetHaPartners("none"));
            Assert.ThrowsAny<Exception>(() => client.AddChap("none", "local", "secret123456"));
        }
    }
}
