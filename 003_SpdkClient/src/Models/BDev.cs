/*
 * Holds one block device from SPDK's JSON listing: its name, aliases, uuid, product name, block
 * size and block count, each read from the snake_case key that its DataMember names.
 */
using System.Runtime.Serialization;
using Spdk.Client.Interfaces;

namespace Spdk.Client.Models;

/// <summary>
/// A block device as SPDK's bdev listing shows it.
/// </summary>
[DataContract]
public class BDev : IBDev
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "aliases")]
    public string[] Aliases { get; set; }

    [DataMember(Name = "uuid")]
    public string Uuid { get; set; }

    [DataMember(Name = "product_name")]
    public string ProductName { get; set; }

    [DataMember(Name = "block_size")]
    public long BlockSize { get; set; }

    [DataMember(Name = "num_blocks")]
    public long NumBlocks { get; set; }
}
