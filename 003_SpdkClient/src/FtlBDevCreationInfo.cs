using Spdk.Client;

namespace Spdk.Client;

/// <summary>
/// The info to create an FTL block device
/// </summary>
public class FtlBDevCreationInfo
{
    /// <summary>
    ///     The name of the block device to be created
    /// </summary>
    public string FtlName { get; set; } = string.Empty;
    
    /// <summary>
    ///     The avaiable CPU core IDs
    /// </summary>
    public IEnumerable<int> AvailableCpuCores { get; set; } = Enumerable.Empty<int>();
}
