/*
 * Supplies PluginStorageContext instances both to the transactional base storage and to EF
 * design-time tools, which call CreateDbContext(string[]) when building migrations. The connection
 * string is fixed at construction: the one passed in, or a default database file in the
 * application directory when none is given. Contexts created here never run migrations themselves.
 */
using Microsoft.EntityFrameworkCore.Design;
using LanroLia.Common.Storage.EF;
using System;

namespace PluginPersist.Entities
{
    public class PluginStorageEF : TransactionalStorageEF<PluginStorageContext>, IDesignTimeDbContextFactory<PluginStorageContext>
    {
        private const string DataBaseFileName = "VSAManagementConsole_Plugin.db";
        private static readonly string _defaultConnectionString = "Filename = " + AppDomain.CurrentDomain.BaseDirectory + "/" + DataBaseFileName;

        public PluginStorageEF() : base(_defaultConnectionString)
        {
        }

        public PluginStorageEF(string connectionString, string configFileName = "", string eventsFileName = "")
           : base(string.IsNullOrEmpty(connectionString) ? _defaultConnectionString : connectionString)
        {
        }

        public PluginStorageContext CreateDbContext(string[] args)
        {
            return CreateDbContext();
        }

        protected override PluginStorageContext CreateDbContext()
        {
            // Passing false keeps each context creation from running Database.Migrate.
            return new PluginStorageContext(_connectionString, false);
        }
    }
}
