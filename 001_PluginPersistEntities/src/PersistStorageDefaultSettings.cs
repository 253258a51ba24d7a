/*
 * Holds the values bound from the PersistStorageSettings section.
 */
namespace PluginPersist.Entities
{
    public class PersistStorageDefaultSettings
    {
        public string PluginDataBaseFileName { get; set; } = string.Empty;
    }
}
