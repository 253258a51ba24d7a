/*
 * Reads the PersistStorageSettings configuration section and turns its database file name into a
 * SQLite connection string for the plugin store. GetPluginStorage calls
 * GetPluginStorageConnectionString, which calls GetPersistStorageDefaultSettings. A null config, a
 * missing section or a parse failure gives null settings, and those become an empty connection
 * string.
 */
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Log;
using System;

namespace PluginPersist.Entities
{
    public class DefaultPluginStorageSettingsProvider
    {
        private const string PersistStorageSettingsSection = "PersistStorageSettings";
        private static readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public static PersistStorageDefaultSettings GetPersistStorageDefaultSettings(IConfigurationRoot appConfig)
        {
            try
            {
                // A missing section comes back from GetSection as an empty section, which Get
                // binds to null; a null appConfig also yields null. Binding errors reach the
                // catch, which logs a warning and returns null, so callers never see the
                // exception.
                return appConfig?.GetSection(PersistStorageSettingsSection)?.Get<PersistStorageDefaultSettings>();
            }
            catch(Exception e)
            {
                _logger.Warn("Failed to parse Persist Storage Settings section in configuration file: '" + e.Message + "'");
                return null;
            }
        }

        public static string GetPluginStorageConnectionString(IConfigurationRoot appConfig)
        {
            var defaultSettings = GetPersistStorageDefaultSettings(appConfig);
            // Without a file name the string stays empty, so PluginStorageEF falls back to its default file.
            if (string.IsNullOrEmpty(defaultSettings?.PluginDataBaseFileName))
            {
                return string.Empty;
            }
            // No separator is added, so the file name is appended straight to the base directory.
            return "Filename = " + AppDomain.CurrentDomain.BaseDirectory + defaultSettings?.PluginDataBaseFileName;
        }

        public static PluginStorageEF GetPluginStorage(IConfigurationRoot appConfig)
        {
            // Each call reads the configuration again and builds a new storage object.
            return new PluginStorageEF(GetPluginStorageConnectionString(appConfig), configFileName:"", eventsFileName:"");
        }
 
    }
}
