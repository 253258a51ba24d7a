/*
 * Drives an SPDK target through SpdkClient in a fixed order: it starts and reinitializes the
 * service and adds a TCP transport. It then builds a 64 MB malloc bdev, puts an lvol store and a
 * lvol on it, and exports that lvol through a subsystem with one namespace and a TCP listener.
 * After each stage it prints what the client lists. Each step names what an earlier one made: the
 * store takes the bdev's name, the lvol takes "lvs0", and the namespace takes the lvol's Uid.
 */
using CommandExecutor;
using Spdk.Client;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;

namespace Examples
{
    /// <summary>J3: a malloc bdev, an lvol store and an lvol on it, exported through a subsystem with a namespace and a TCP listener (SPDK script stand-in, stubs/spdk).</summary>
    internal static class SpdkExample
    {
        /// <summary>
        /// One NQN is shared by CreateSubsystemAsync, AddNamespaceAsync and AddListenerAsync, so
        /// the namespace and listener are added to the subsystem created just before them.
        /// </summary>
        private const string Nqn = "nqn.2016-06.io.spdk:example";

        public static async Task RunAsync(string[] args)
        {
            var client = new SpdkClient(new BashCommandExecutor());

            // Start the service and begin from an empty target.
            await client.InitializeServiceAsync();
            await client.ReinitializeServiceAsync();
            await client.InitializeTransportAsync(TransportTypeEnum.TCP);
            Console.WriteLine($"Transports: {string.Join(", ", (await client.GetTransportsAsync()).Select(t => t.TransportType))}");

            var malloc = await client.CreateMallocBDevAsync(new CreateBDevParams { Name = "Malloc0", SizeMb = 64 });
            Console.WriteLine($"Malloc bdev: {malloc.Name}, {malloc.NumBlocks} blocks of {malloc.BlockSize} B");

            var store = await client.CreateLVolStoreAsync(malloc.Name, "lvs0", 4 * 1024 * 1024, LVStoreClearMethod.Unmap);
            // 32L keeps the size arithmetic in long: 32 * 1024 * 1024 = 33,554,432 bytes.
            var lvol = await client.CreateLVolAsync("lvol0", 32L * 1024 * 1024, "lvs0");
            foreach (var listed in await client.GetLVolStoresAsync())
                Console.WriteLine($"Lvol store: {listed.Name} ({store.Uid}) on {listed.RaidDeviceName}, {listed.FreeClusters} of {listed.TotalDataClusters} clusters free");
            // The filter keeps only bdevs whose ProductName is exactly "Logical Volume". The size
            // is NumBlocks times BlockSize, e.g. 8192 blocks of 4096 B print as 33554432 B.
            foreach (var bDev in client.GetBDevs(bDev => bDev.ProductName == "Logical Volume"))
                Console.WriteLine($"Lvol: {bDev.Name} ({string.Join(", ", bDev.Aliases)}), {bDev.NumBlocks * bDev.BlockSize} B");

            await client.CreateSubsystemAsync(Nqn, "SPDK00000000000001", "SPDK_Controller1");
            await client.AddNamespaceAsync(Nqn, lvol.Uid, lvol.Uid);
            await client.AddListenerAsync(Nqn, TransportTypeEnum.TCP, 4420, "127.0.0.1", AnaStateType.Optimized);
            foreach (var subsystem in await client.GetSubsystemsAsync())
            {
                Console.WriteLine($"Subsystem: {subsystem.Nqn}, serial {subsystem.SerialNumber}");
                foreach (var exported in subsystem.Namespaces)
                    Console.WriteLine($"  namespace {exported.Nsid}: {exported.BDevName}");
                foreach (var listener in subsystem.Listeners)
                    Console.WriteLine($"  listener {listener.Transport} {listener.Ip}:{listener.Port}");
            }
        }
    }
}
