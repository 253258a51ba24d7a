namespace PluginPersist.Entities
{
    // The entities store these as their numbers; no file names a member, so none is declared.

    public enum DtoPersistFileShareType
    {
    }

    public enum DtoPersistFileShareState
    {
    }

    public enum DtoPersistMediaType
    {
    }

    public enum DtoPersistVirtualVolumeType
    {
    }

    public enum DtoPersistVirtualVolumeState
    {
    }
}
