/*
 * Describes one pool to create: the node, pool type, group count, data disks, optional hot-spare
 * disks and sizing values. Only the disk list is marked required, both for DataAnnotations
 * validation and in the data contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[Serializable, DataContract]
public class CreationPoolParamsModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "poolType")]
    public PoolType PoolType { get; set; }

    [DataMember(Name = "numberOfGroups")]
    public int NumberOfGroups { get; set; }

    [Required]
    [DataMember(Name = "disks", IsRequired = true)]
    public List<string> DisksId { get; set; } = new();

    /// <summary>
    /// Left null by default, unlike DisksId; CreateWithoutHotSpareDisks treats null as no hot
    /// spares.
    /// </summary>
    [DataMember(Name = "hotSpareDisks")]
    public List<string> HotSpareDisks { get; set; }

    /// <summary>
    /// Has no DataMember, so it is not part of the contract. It is true when HotSpareDisks is null
    /// or empty; for example, null gives true and a list holding one id gives false.
    /// </summary>
    public bool CreateWithoutHotSpareDisks => !(HotSpareDisks?.Any() ?? false);

    /// <summary>
    /// Nullable, unlike ChunkSizeBytes, which reads 0 when chunkSizeBytes is absent.
    /// </summary>
    [DataMember(Name = "stripSizeInKb")]
    public long? StripSizeKb { get; set; }

    [DataMember(Name = "chunkSizeBytes")]
    public long ChunkSizeBytes { get; set; }

    [DataMember(Name = "clusterSizeInBytes")]
    public long? ClusterSizeBytes { get; set; }

    [DataMember(Name = "clearMethod")]
    public ClearMethod? ClearMethod { get; set; }
}
