/*
 * Tests the plugin storage layer on a SQLite file. Each test instance points configuration at a
 * file with a random name, creates the database through a context and gets a storage object from
 * the same configuration. The tests save, load, update and remove entities, check which removals
 * cascade and which unique indexes refuse duplicates, wipe the database, and check the results
 * when the settings section is missing. Dispose clears the SQLite pools before deleting the file,
 * so no pooled connection still holds it.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using PluginPersist.Entities;

namespace BackEnd.Tests.PluginPersistEntities
{
    /// <summary>Each test opens its own plugin database, a temporary file named by configuration.</summary>
    public class PluginStorageTests : IDisposable
    {
        /// <summary>
        /// A GUID in N format (32 hex digits) keeps each test's file apart; the file lies in
        /// AppContext.BaseDirectory, where Dispose and the first test look for it.
        /// </summary>
        private readonly string _fileName = $"plugin-test-{Guid.NewGuid():N}.db";
        private readonly string _connectionString;
        private readonly PluginStorageEF _storage;

        public PluginStorageTests()
        {
            var config = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["PersistStorageSettings:PluginDataBaseFileName"] = _fileName })
                .Build();
            _connectionString = DefaultPluginStorageSettingsProvider.GetPluginStorageConnectionString(config);
            // Opening and disposing a context is what creates the file with its schema before
            // storage is used; the first test checks that the file exists.
            new PluginStorageContext(_connectionString).Dispose();
            _storage = DefaultPluginStorageSettingsProvider.GetPluginStorage(config);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(Path.Combine(AppContext.BaseDirectory, _fileName));
        }

        /// <summary>
        /// Builds a pool with one partition per disk name, each with a new GUID id and a new
        /// physical disk, and saves it all with one SaveObject call; the returned pool carries the
        /// generated ids that later tests read.
        /// </summary>
        private DtoPool SavePoolOfDisks(string poolName, params string[] diskNames)
        {
            var pool = new DtoPool { Name = poolName, Partitions = new List<DtoPartition>() };
            foreach (var diskName in diskNames)
            {
                pool.Partitions.Add(new DtoPartition { Id = Guid.NewGuid().ToString(), Disk = new DtoPhysicalDisk { Name = diskName } });
            }
            return _storage.SaveObject(pool);
        }

        [Fact]
        public void StorageSavesLoadsUpdatesAndRemovesEveryEntity()
        {
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, _fileName)));

            // Appliances are keyed by NodeId, so node-1 is the key for loading, updating and
            // removing.
            _storage.SaveObject(new DtoPersistAppliance { NodeId = "node-1", NodeName = "first", Capacity = 10 });
            var appliance = _storage.LoadObject<DtoPersistAppliance>("node-1");
            Assert.Equal("first", appliance.NodeName);
            appliance.NodeName = "renamed";
            _storage.UpdateObject(appliance);
            Assert.Equal("renamed", _storage.LoadObject<DtoPersistAppliance>("node-1").NodeName);
            _storage.RemoveObject<DtoPersistAppliance>("node-1");
            // Loading a removed key gives null rather than throwing.
            Assert.Null(_storage.LoadObject<DtoPersistAppliance>("node-1"));

            var poolId = SavePoolOfDisks("pool-1", "sda", "sdb").Id;
            var pool = _storage.LoadObject<DtoPool>(poolId);
            Assert.Equal(new[] { "sda", "sdb" }, pool.Partitions.Select(p => p.Disk.Name).OrderBy(n => n));
            // Loaded partitions point back to the very pool object that was loaded.
            Assert.All(pool.Partitions, p => Assert.Same(pool, p.Pool));

            var volume = _storage.SaveObject(new DtoVolume { Name = "volume-1", Pool = "pool-1" });
            Assert.Equal("pool-1", _storage.LoadObject<DtoVolume>(volume.Id).Pool);
            var share = _storage.SaveObject(new DtoFileShare { Name = "share-1", Type = (DtoPersistFileShareType)2 });
            Assert.Equal((DtoPersistFileShareType)2, _storage.LoadObject<DtoFileShare>(share.Id).Type);

            var virtualVolume = _storage.SaveObject(new DtoVirtualVolume
            {
                Name = "lun-1",
                Target = "target-1",
                Partners = new List<DtoVirtualVolumePartner> { new() { Name = "partner-1" }, new() { Name = "partner-2" } }
            });
            // Partners are saved and loaded together with their virtual volume.
            Assert.Equal(2, _storage.LoadObject<DtoVirtualVolume>(virtualVolume.Id).Partners.Count);
            _storage.RemoveObject<DtoVirtualVolume>(virtualVolume.Id);
            // Removing the virtual volume also removes its partners.
            Assert.Empty(_storage.LoadObjects<DtoVirtualVolume>());
            Assert.Empty(_storage.LoadObjects<DtoVirtualVolumePartner>());

            // Removing a pool removes its partitions but leaves both physical disks.
            _storage.RemoveObject<DtoPool>(poolId);
            Assert.Empty(_storage.LoadObjects<DtoPartition>());
            Assert.Equal(2, _storage.LoadObjects<DtoPhysicalDisk>().Count());
        }

        /// <summary>
        /// Unique indexes: pool names, volume names, one partition per pool and disk pair, and name
        /// together with target for virtual volumes.
        /// </summary>
        [Fact]
        public void UniqueIndexesRefuseDuplicates()
        {
            var pool = SavePoolOfDisks("pool-1", "sda");
            // A second pool-1 is refused on save, even with another disk.
            Assert.Throws<DbUpdateException>(() => SavePoolOfDisks("pool-1", "sdb"));

            _storage.SaveObject(new DtoVolume { Name = "volume-1" });
            Assert.Throws<DbUpdateException>(() => _storage.SaveObject(new DtoVolume { Name = "volume-1" }));

            var diskId = pool.Partitions.Single().Disk.Id;
            // The same disk in the same pool under another partition id is refused, while in
            // another pool it is accepted.
            Assert.Throws<DbUpdateException>(() => _storage.SaveObject(new DtoPartition { Id = "second", PoolId = pool.Id, DiskId = diskId }));
            var otherPool = SavePoolOfDisks("pool-2");
            _storage.SaveObject(new DtoPartition { Id = "other", PoolId = otherPool.Id, DiskId = diskId });

            _storage.SaveObject(new DtoVirtualVolume { Name = "lun-1", Target = "target-1" });
            // The same name with another target is allowed.
            _storage.SaveObject(new DtoVirtualVolume { Name = "lun-1", Target = "target-2" });
            Assert.Throws<DbUpdateException>(() => _storage.SaveObject(new DtoVirtualVolume { Name = "lun-1", Target = "target-1" }));
        }

        [Fact]
        public void ClearExistingDataBaseLeavesAnEmptyDatabaseWithItsSchema()
        {
            SavePoolOfDisks("pool-1", "sda");

            // The context is disposed by using before the storage reads again.
            using (var context = new PluginStorageContext(_connectionString))
            {
                context.ClearExistingDataBase();
            }

            Assert.Empty(_storage.LoadObjects<DtoPool>());
            Assert.Empty(_storage.LoadObjects<DtoPhysicalDisk>());
            // The context is opened again before new saves, which then work as before the wipe.
            new PluginStorageContext(_connectionString).Dispose();
            SavePoolOfDisks("pool-1", "sda");
            Assert.Single(_storage.LoadObjects<DtoPool>());
        }

        [Fact]
        public void MissingSettingsSectionGivesNoSettingsAndNoConnectionString()
        {
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>()).Build();

            // With no PersistStorageSettings section, the settings are null and the connection
            // string is empty rather than null.
            Assert.Null(DefaultPluginStorageSettingsProvider.GetPersistStorageDefaultSettings(config));
            Assert.Empty(DefaultPluginStorageSettingsProvider.GetPluginStorageConnectionString(config));
        }
    }
}
