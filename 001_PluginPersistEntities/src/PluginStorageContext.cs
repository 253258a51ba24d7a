/*
 * Defines the Entity Framework Core context for the plugin's SQLite database. It builds the model
 * for the appliance, pool, disk, partition, volume, file share, virtual volume and partner tables,
 * and it can wipe and rebuild the database. Construction runs pending migrations by default, while
 * contexts made by PluginStorageEF skip that step. Each entity ignores the inherited Uid, so only
 * its Id alias or NodeId becomes the key.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace PluginPersist.Entities
{
    public class PluginStorageContext : DbContext
    {
        /// <summary>
        /// The connection string is stored here because OnConfiguring hands it to the provider, not
        /// the constructor.
        /// </summary>
        private string _connectionString;

        public PluginStorageContext(string connectionString, bool migrate = true)
        {
            _connectionString = connectionString;
            // Touching Database triggers OnConfiguring, so _connectionString must already be
            // assigned at this point. With migrate false, callers rely on the schema already
            // existing.
            if (migrate)
            {
                Database.Migrate();
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_connectionString);
            // Includes parameter values in EF's log and exception messages, so stored data can
            // show up in logs.
            optionsBuilder.EnableSensitiveDataLogging(true);
            // Makes the virtual navigations Pool, Disk, Partners and Volume load on first access.
            // The proxies require those navigations to be virtual.
            optionsBuilder.UseLazyLoadingProxies();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DtoPersistAppliance>().HasKey(a => a.NodeId);
            // Ignoring Uid keeps it from becoming a second column, which leaves NodeId as the only
            // key.
            modelBuilder.Entity<DtoPersistAppliance>().Ignore(a => a.Uid);

            modelBuilder.Entity<DtoPool>().Ignore(p => p.Uid);
            modelBuilder.Entity<DtoPool>().HasKey(p => p.Id);
            // A new pool is added with Id left at 0, and SQLite assigns the real value on insert.
            modelBuilder.Entity<DtoPool>().Property(p => p.Id).ValueGeneratedOnAdd();
            modelBuilder.Entity<DtoPool>().HasIndex(p => p.Name).IsUnique();
       
            modelBuilder.Entity<DtoPhysicalDisk>().Ignore(d => d.Uid);
            modelBuilder.Entity<DtoPhysicalDisk>().HasKey(d => d.Id);
            modelBuilder.Entity<DtoPhysicalDisk>().Property(d => d.Id).ValueGeneratedOnAdd();

            modelBuilder.Entity<DtoPartition>().Ignore(d => d.Uid);
            // Unlike the other string keys, partition Ids are not marked as generated, so callers
            // must set them.
            modelBuilder.Entity<DtoPartition>().HasKey(d => d.Id);
            // A second partition with the same DiskId and PoolId fails when saved.
            modelBuilder.Entity<DtoPartition>().HasIndex(p => new { p.DiskId, p.PoolId }).IsUnique();

            modelBuilder.Entity<DtoVolume>().Ignore(d => d.Uid);
            modelBuilder.Entity<DtoVolume>().HasKey(d => d.Id);
            modelBuilder.Entity<DtoVolume>().Property(d => d.Id).ValueGeneratedOnAdd();
            modelBuilder.Entity<DtoVolume>().HasIndex(p => p.Name).IsUnique();

            modelBuilder.Entity<DtoFileShare>().Ignore(d => d.Uid);
            modelBuilder.Entity<DtoFileShare>().HasKey(d => d.Id);
            modelBuilder.Entity<DtoFileShare>().Property(d => d.Id).ValueGeneratedOnAdd();

            modelBuilder.Entity<DtoVirtualVolume>().Ignore(d => d.Uid);
            modelBuilder.Entity<DtoVirtualVolume>().HasKey(d => d.Id);
            modelBuilder.Entity<DtoVirtualVolume>().Property(d => d.Id).ValueGeneratedOnAdd();
            // Two volumes may share a Name only if their Targets differ.
            modelBuilder.Entity<DtoVirtualVolume>().HasIndex(p => new { p.Name, p.Target }).IsUnique();

            modelBuilder.Entity<DtoVirtualVolumePartner>().Ignore(d => d.Uid);
            modelBuilder.Entity<DtoVirtualVolumePartner>().HasKey(d => d.Id);
            modelBuilder.Entity<DtoVirtualVolumePartner>().Property(d => d.Id).ValueGeneratedOnAdd();

            // Links partners to their volume by LunId and deletes them when the volume is deleted.
            modelBuilder.Entity<DtoVirtualVolume>()
                .HasMany(v => v.Partners)
                .WithOne(p => p.Volume)
                .HasForeignKey(p => p.LunId)
                .OnDelete(DeleteBehavior.Cascade);
            
            modelBuilder.Entity<DtoVirtualVolume>()
                .HasMany(v => v.Partners)
                .WithOne(p => p.Volume)
                .HasForeignKey(p => p.LunId);

            modelBuilder.Entity<DtoVirtualVolumePartner>()
                .HasOne(p => p.Volume)
                .WithMany(v => v.Partners)
                .HasForeignKey(p => p.LunId);
}

        public override int SaveChanges()
        {
            return base.SaveChanges();
        }

        /// <summary>
        /// Tracked entities are detached first so stale tracked state doesn't point at rows of the
        /// dropped database; the schema is then rebuilt by the migrations, so a later Migrate finds
        /// it up to date.
        /// </summary>
        public void ClearExistingDataBase()
        {
            DetachAllEntities();
            base.Database.EnsureDeleted();
            base.Database.Migrate();
        }

        private void DetachAllEntities()
        {
            // The filter matches every tracked state except Detached, so it collects all tracked
            // entities. ToList copies them first because changing a state alters the tracker
            // during the loop.
            var changedEntriesCopy = ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added ||
                            e.State == EntityState.Modified ||
                            e.State == EntityState.Deleted ||
                            e.State == EntityState.Unchanged)
                .ToList();

            foreach (var entry in changedEntriesCopy)
                Entry(entry.Entity).State = EntityState.Detached;
        }
    }
}
