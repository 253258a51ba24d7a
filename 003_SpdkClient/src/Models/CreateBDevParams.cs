namespace Spdk.Client.Models;

/// <summary>
/// The name and size of a malloc or null block device to create.
/// </summary>
public class CreateBDevParams
{
    public string Name { get; set; } = string.Empty;
    public long SizeMb { get; set; }
}
