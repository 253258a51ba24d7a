/*
 * Exercises the SPDK client through bash commands against the service, covering transports, NVMe
 * controllers, bdevs of several kinds, FTL, RAID and logical-volume stacks, NVMe-oF subsystems,
 * service start and config, and HA devices. Tests build what they need, check it through the list
 * and get calls, and mostly take it down again in reverse order of dependency. Sizes are checked
 * as block size times block count against whole megabytes. ExportMallocAsync is the shared setup
 * that puts a malloc bdev behind a subsystem namespace and a listener on loopback port 4420.
 */
using CommandExecutor;
using Newtonsoft.Json;
using Spdk.Client;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;

namespace BackEnd.Tests.Spdk
{
    /// <summary>J3.1–J3.7 through SpdkClient on the SPDK script stand-in; each test starts from a restarted, empty service.</summary>
    public class SpdkClientTests
    {
        private const long MB = 1024 * 1024;
        private const string Nqn = "nqn.2016-06.io.spdk:test";
        /// <summary>
        /// The scripts are looked up in Scripts/SPDK next to the client's assembly.
        /// </summary>
        private static readonly string ScriptsPath = Path.Combine(
            Path.GetDirectoryName(typeof(SpdkClient).Assembly.Location), "Scripts", "SPDK");

        private readonly SpdkClient _client = new(new BashCommandExecutor());

        public SpdkClientTests()
        {
            // A constructor cannot await, so the reset blocks; it runs before every test because
            // xUnit creates a new instance for each.
            _client.ReinitializeServiceAsync().GetAwaiter().GetResult();
        }

        [Fact]
        public async Task TransportIsInitializedOnceAndListed()
        {
            await _client.InitializeTransportAsync(TransportTypeEnum.TCP);
            Assert.Equal(new[] { TransportTypeEnum.TCP }, (await _client.GetTransportsAsync()).Select(t => t.TransportType));

            // A second initialization of the same transport type is refused with this exact
            // message rather than ignored.
            var again = await Assert.ThrowsAsync<InvalidOperationException>(() => _client.InitializeTransportAsync(TransportTypeEnum.TCP));
            Assert.Equal("Transport type TCP already exists", again.Message);
        }

        [Fact]
        public async Task NvmeControllerAttachesToAnRdmaTargetAndDetaches()
        {
            // Counts PCI devices whose class file starts with the prefix below; the client must
            // report the same number of NVMe devices.
            var pciNvme = Directory.GetDirectories("/sys/bus/pci/devices")
                .Count(device => File.ReadAllText(Path.Combine(device, "class")).StartsWith("0x0108"));
            Assert.Equal(pciNvme, (await _client.GetNvmeDevicesAsync()).Count());

            await ExportMallocAsync(TransportTypeEnum.RDMA, 32);
            // The controller attaches over RDMA to the subsystem this same service exports on
            // loopback, so one host connection shows up on the subsystem and the namespace appears
            // as the bdev nvme0n1 with the exported 32 MB.
            await _client.AttachNvmeControllerAsync("nvme0", ControllerType.RDMA, "127.0.0.1");

            var controller = Assert.Single(await _client.GetNvmeControllersAsync());
            Assert.Equal(("nvme0", "RDMA", "127.0.0.1"), (controller.Name, controller.Device.TransportType, controller.Device.Address));
            var nvmeBDev = _client.GetBDevs(bDev => bDev.Name == "nvme0n1").Single();
            Assert.Equal(32 * MB, nvmeBDev.BlockSize * nvmeBDev.NumBlocks);
            Assert.Single(await _client.GetSubsystemControllerAsync(Nqn));

            // Detaching removes the controller, its bdev and the subsystem's host connection
            // together.
            await _client.DetachNvmeControllerAsync("nvme0");
            Assert.Empty(await _client.GetNvmeControllersAsync());
            Assert.Empty(_client.GetBDevs(bDev => bDev.Name == "nvme0n1"));
            Assert.Empty(await _client.GetSubsystemControllerAsync(Nqn));
        }

        [Fact]
        public async Task BDevsOfEachKindAreCreatedListedAndDeleted()
        {
            _client.InitializeService(new ServiceInitParams { ScriptsPath = ScriptsPath, ServicePath = "/opt/spdk", AllocateMemoryInMb = 1024 });
            var malloc = await _client.CreateMallocBDevAsync(new CreateBDevParams { Name = "m0", SizeMb = 16 });
            var nullBDev = _client.CreateNullBDevDevice(new CreateBDevParams { Name = "n0", SizeMb = 8 });
            Assert.Equal(("m0", 16 * MB), (malloc.Name, malloc.BlockSize * malloc.NumBlocks));
            Assert.Equal(("n0", 8 * MB), (nullBDev.Name, nullBDev.BlockSize * nullBDev.NumBlocks));

            // The AIO bdev takes its size from the file, so a 1 MB file gives a 1 MB bdev.
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[MB]);
            await _client.CreateBDevAioAsync(file, "aio0");
            var aio = await _client.GetBDevByNameAsync("aio0");
            Assert.Equal(("aio0", MB), (aio.Name, aio.BlockSize * aio.NumBlocks));
            // Names are sorted before comparing, so listing order does not matter.
            Assert.Equal(new[] { "aio0", "m0", "n0" }, (await _client.GetBDevControllersAsync()).Select(bDev => bDev.Name).Order());
            Assert.Equal(new[] { "n0" }, _client.GetBDevs(bDev => bDev.ProductName == "Null disk").Select(bDev => bDev.Name));

            Assert.Equal("m0", (await _client.DeleteMallocBDevAsync("m0")).Name);
            await _client.DeleteBDevAioAsync("aio0");
            _client.DeleteBDev("n0");
            File.Delete(file);
            Assert.Empty(await _client.GetBDevControllersAsync());
            // Missing bdevs throw InvalidOperationException both on lookup and on delete; the
            // delete message is compared after trimming whitespace.
            await Assert.ThrowsAsync<InvalidOperationException>(() => _client.GetBDevByNameAsync("m0"));
            var missing = Assert.Throws<InvalidOperationException>(() => _client.DeleteBDev("n0"));
            Assert.Equal("bdev n0 not found", missing.Message.Trim());
        }

        [Fact]
        public async Task StorageStackIsBuiltAndTornDown()
        {
            foreach (var name in new[] { "base0", "cache0", "base1", "cache1" })
                await _client.CreateMallocBDevAsync(new CreateBDevParams { Name = name, SizeMb = 64 });
            var ftl = await _client.CreateFtlAsync("ftl0", "base0", "cache0", "0x1", TimeSpan.FromMinutes(1));
            await _client.CreateFtlAsync("ftl1", "base1", "cache1", "0x2", TimeSpan.FromMinutes(1));
            Assert.Equal("ftl0", ftl.Name);
            await _client.CreateRaidAsync("raid0", 64, RaidLevel.Raid_0, new[] { "ftl0", "ftl1" });
            var raid = _client.GetBDevs(bDev => bDev.Name == "raid0").Single();
            // The RAID 0 over the two FTL bdevs is asserted at 128 MB, the sum of the two 64 MB
            // bases.
            Assert.Equal(128 * MB, raid.BlockSize * raid.NumBlocks);

            // Worked numbers: the 128 MB RAID with 4 MB clusters is asserted to give 31 data
            // clusters; the 64.5 MB volume request ends as a 64 MB bdev, and 31 − 15 = 16 clusters
            // of 4 MB are in use, matching those 64 MB.
            var store = await _client.CreateLVolStoreAsync("raid0", "lvs", 4 * MB, LVStoreClearMethod.Unmap);
            var lvol = await _client.CreateLVolAsync("lv0", 64 * MB + 512 * 1024, "lvs");
            // The volume's bdev is found by the Uid the create call returns, and carries lvs/lv0
            // as its only alias.
            var lvolBDev = _client.GetBDevs(bDev => bDev.Name == lvol.Uid).Single();
            Assert.Equal((64 * MB, "lvs/lv0"), (lvolBDev.BlockSize * lvolBDev.NumBlocks, lvolBDev.Aliases.Single()));
            var listed = Assert.Single(await _client.GetLVolStoresAsync());
            Assert.Equal((store.Uid, "raid0", 31L, 15L), (listed.Id, listed.RaidDeviceName, listed.TotalDataClusters, listed.FreeClusters));

            await _client.DeleteLVolAsync("lvs/lv0");
            // Deleting the volume returns all 31 clusters to the store.
            Assert.Equal(31, (await _client.GetLVolStoresAsync()).Single().FreeClusters);
            await _client.DeleteLVolStoreByNameAsync("lvs");
            // Recreating the store lets deletion by Uid be checked as well as deletion by name.
            store = await _client.CreateLVolStoreAsync("raid0", "lvs", 4 * MB, LVStoreClearMethod.None);
            await _client.DeleteLVolStoreByUidAsync(store.Uid);
            Assert.Empty(await _client.GetLVolStoresAsync());
            await _client.DeleteRaidAsync("raid0");
            await _client.DeleteFtlAsync("ftl0");
            await _client.DeleteFtlAsync("ftl1");
            // With the stack gone, only the four malloc bdevs remain.
            Assert.Equal(4, (await _client.GetBDevControllersAsync()).Count());
        }

        [Fact]
        public async Task SubsystemExportsANamespaceThroughAListener()
        {
            var uuid = await ExportMallocAsync(TransportTypeEnum.TCP, 16);

            var subsystem = Assert.Single(await _client.GetSubsystemsAsync());
            Assert.Equal((Nqn, "SN0001"), (subsystem.Nqn, subsystem.SerialNumber));
            var exported = Assert.Single(subsystem.Namespaces);
            Assert.Equal(("m0", uuid), (exported.BDevName, exported.Uuid));
            var listener = Assert.Single(subsystem.Listeners);
            Assert.Equal((TransportTypeEnum.TCP, "127.0.0.1", 4420), (listener.Transport, listener.Ip, listener.Port));
            // Enum values are serialized in snake case, so NonOptimized is written as
            // non_optimized.
            Assert.Equal("\"non_optimized\"", JsonConvert.SerializeObject(AnaStateType.NonOptimized));
            Assert.NotNull(await _client.GetListenersAsync(Nqn));
            // No host has connected, so the subsystem has no controllers.
            Assert.Empty(await _client.GetSubsystemControllerAsync(Nqn));

            await _client.RemoveNamespaceAsync(Nqn, exported.Nsid.ToString());
            await _client.RemoveListenerAsync(Nqn, TransportTypeEnum.TCP, 4420, "127.0.0.1");
            subsystem = Assert.Single(await _client.GetSubsystemsAsync());
            Assert.Empty(subsystem.Namespaces);
            // Once its only listener is removed, the listener query gives null, not an empty list.
            Assert.Null(await _client.GetListenersAsync(Nqn));
            await _client.DeleteSubsystemAsync(Nqn);
            Assert.Empty(await _client.GetSubsystemsAsync());
        }

        [Fact]
        public async Task ServiceStartsRestartsEmptyAndSavesItsConfig()
        {
            _client.InitializeService(new ServiceInitParams { ScriptsPath = ScriptsPath, AllocateMemoryInMb = 2048 });
            // A scripts path that does not exist makes initialization throw.
            Assert.Throws<InvalidOperationException>(() => _client.InitializeService(new ServiceInitParams { ScriptsPath = "/nonexistent" }));
            await _client.InitializeServiceAsync();
            await _client.CreateMallocBDevAsync(new CreateBDevParams { Name = "m0", SizeMb = 16 });

            var config = Path.GetTempFileName();
            // The saved config must name the bdev just created.
            await _client.SaveConfigAsync(config);
            Assert.Contains("\"m0\"", File.ReadAllText(config));
            File.Delete(config);
            // Reinitializing drops every bdev.
            await _client.ReinitializeServiceAsync();
            Assert.Empty(await _client.GetBDevControllersAsync());

            var hugePages = await _client.GetHugePages();
            // The expected huge-page count is read from the sysfs folder built from the node name
            // and page size the client reports.
            var folder = $"/sys/devices/system/node/{hugePages.NodeName}/hugepages/hugepages-{hugePages.HugePageSizeKb}kB";
            Assert.Equal(long.Parse(File.ReadAllText(Path.Combine(folder, "nr_hugepages"))), hugePages.TotalPages);
            var initialConfig = await _client.GetSpdkInitialConfigAsync();
            Assert.Equal("bdev", initialConfig.Subsystem);
            // A fresh service's initial config is the bdev subsystem, holding only NVMe controller
            // attach entries.
            Assert.All(initialConfig.Config, entry => Assert.Equal("bdev_nvme_attach_controller", entry.Method));
        }

        [Fact]
        public async Task HaDeviceIsBuiltFromItsHeaderAndTakesPartners()
        {
            await _client.CreateMallocBDevAsync(new CreateBDevParams { Name = "replica0", SizeMb = 16 });
            var headerPath = Path.GetTempFileName();
            await _client.CreateHaHeaderAsync(new HaHeaderConfig
            {
                DeviceId = 7, HeaderPath = headerPath, DeviceNqn = Nqn, Uuid = Guid.NewGuid().ToString(),
                LocalNodeId = 1, LocalBdevName = "replica0",
                HaChannels = new[] { Channel(ChannelType.Sync, 6021), Channel(ChannelType.Heartbeat, 6022) }
            });
            // Reading the header back shows the fields given when it was written, with no leader
            // election yet; this election type is the one nested in HaHeader.
            var header = (await _client.GetHaHeaderAsync(headerPath)).HaDevice;
            Assert.Equal((7, "replica0", HaHeader.ElectionType.NoElection),
                (header.Id, header.LocalNode.DataReplicaBDevName, header.LeaderElection.ElectionType));

            await _client.CreateHaDeviceAsync("ha0", headerPath);
            var device = await _client.GetHaDeviceAsync("ha0");
            // A new device makes its own node leader with no failure, and each channel's socket
            // equals the port it was configured with.
            Assert.Equal((NodeRoleType.Leader, (HaFailureType?)HaFailureType.NoFailure), (device.LocalNode.Role, device.LocalNode.Failure));
            Assert.Equal(new[] { 6021, 6022 }, device.LocalNode.Channels.Select(channel => channel.Socket));

            // SetHeartbeatPolicyAsync switches election to heartbeat, as checked after the partner
            // is added.
            await _client.SetHeartbeatPolicyAsync("ha0");
            var partner = new HaNodeConfig { PartnerNodeId = 2, LocalHaBdevName = "ha0", HaChannels = new[] { Channel(ChannelType.Sync, 6031) } };
            await _client.AppendHaNodeAsync(partner);
            // The same partner config is reused with only a heartbeat channel, so
            // AddHaPartnerChannelAsync adds that channel to the partner added with the sync
            // channel, giving sockets 6031 and 6032.
            partner.HaChannels = new[] { Channel(ChannelType.Heartbeat, 6032) };
            await _client.AddHaPartnerChannelAsync(partner);
            device = await _client.GetHaDeviceAsync("ha0");
            Assert.Equal(ElectionType.Heartbeat, device.LeaderElection.ElectionType);
            var node = Assert.Single(device.LocalNode.Partners);
            Assert.Equal((2, NodeRoleType.Regular), (node.Id, node.Role));
            Assert.Equal(new[] { 6031, 6032 }, node.Channels.Select(channel => channel.Socket));

            // The partner object still holds only the heartbeat channel, so removal takes away
            // 6032 and leaves 6031.
            await _client.RemoveHaPartnerChannelAsync(partner);
            Assert.Equal(new[] { 6031 }, (await _client.GetHaDeviceAsync("ha0")).LocalNode.Partners.Single().Channels.Select(channel => channel.Socket));
            await _client.DeleteHaNodeAsync("ha0", "2");
            Assert.Empty((await _client.GetHaDeviceAsync("ha0")).LocalNode.Partners);
            await _client.DeleteHaDeviceAsync("ha0");
            await Assert.ThrowsAsync<InvalidOperationException>(() => _client.GetHaDeviceAsync("ha0"));
            // RemoveHaHeader deletes the header file itself.
            _client.RemoveHaHeader(headerPath);
            Assert.False(File.Exists(headerPath));
        }

        private async Task<string> ExportMallocAsync(TransportTypeEnum transport, long sizeMb)
        {
            var uuid = Guid.NewGuid().ToString();
            await _client.InitializeTransportAsync(transport);
            await _client.CreateMallocBDevAsync(new CreateBDevParams { Name = "m0", SizeMb = sizeMb });
            await _client.CreateSubsystemAsync(Nqn, "SN0001", "Model0");
            await _client.AddNamespaceAsync(Nqn, "m0", uuid);
            await _client.AddListenerAsync(Nqn, transport, 4420, "127.0.0.1", AnaStateType.Optimized);
            return uuid;
        }

        /// <summary>
        /// Every HA channel in these tests is TCP on loopback; only the type and port vary.
        /// </summary>
        private static HaChannelConfig Channel(ChannelType type, int port)
        {
            return new HaChannelConfig { Type = type, TransportType = TransportTypeEnum.TCP, Ip = "127.0.0.1", Port = port };
        }
    }
}
