/*
 * Reads the plugin database connection from appsettings.json beside the binary and empties the
 * database. It then stores one pool with two disk partitions and lists every stored pool with its
 * disks.
 */
using Microsoft.Extensions.Configuration;
using PluginPersist.Entities;

namespace Examples
{
    /// <summary>J1.1 and J1.2: the plugin database named in appsettings.json; a pool with its disks stored and read back.</summary>
    internal static class PersistExample
    {
        public static Task RunAsync(string[] args)
        {
            // The base path is the application directory, so appsettings.json is found beside the
            // built example rather than in the working directory.
            var config = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            // The connection string is printed before any database work, so a wrong setting shows
            // up first.
            var connectionString = DefaultPluginStorageSettingsProvider.GetPluginStorageConnectionString(config);
            Console.WriteLine(connectionString);

            // Migrates the database; clearing it lets every run store the same pool name again.
            using (var context = new PluginStorageContext(connectionString))
            {
                context.ClearExistingDataBase();
            }

            var storage = DefaultPluginStorageSettingsProvider.GetPluginStorage(config);
            // Each disk size is 1L << 30, which is 1,073,741,824 bytes, one GiB.
            storage.SaveObject(new DtoPool
            {
                Name = "pool-1",
                Partitions = new List<DtoPartition>
                {
                    new() { Id = Guid.NewGuid().ToString(), Disk = new DtoPhysicalDisk { Name = "sda", SizeBytes = 1L << 30 } },
                    new() { Id = Guid.NewGuid().ToString(), Disk = new DtoPhysicalDisk { Name = "sdb", SizeBytes = 1L << 30 } }
                }
            });

            foreach (var pool in storage.LoadObjects<DtoPool>())
            {
                Console.WriteLine($"Pool {pool.Id} '{pool.Name}': disks {string.Join(", ", pool.Partitions.Select(p => $"{p.Disk.Name} ({p.Disk.SizeBytes} B)"))}");
            }
            return Task.CompletedTask;
        }
    }
}
