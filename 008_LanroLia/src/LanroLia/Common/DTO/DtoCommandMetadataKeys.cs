namespace LanroLia.Common.DTO
{
    /// <summary>
    /// The set of command metadata keys; the REST models inherit it as CommandMetadataKeys.
    /// </summary>
    public class DtoCommandMetadataKeys
    {
    }
}
