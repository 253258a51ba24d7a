/*
 * Describes one disk: its id, partition UUID, name, serial, media type, size, slot, bus protocol,
 * state and hot-spare flag. Only Id starts as an empty string; the other strings start null.
 */
using System.Runtime.Serialization;
using System;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[DataContract]
public class PersistStorageDiskModel
{
    [DataMember(Name = "id")]
    public String Id { get; set; } = string.Empty;

    [DataMember(Name = "partitionUuid")]
    public String PartitionUuid { get; set; }

    [DataMember(Name = "name")]
    public String Name { get; set; }

    [DataMember(Name = "serial")]
    public String Serial { get; set; }

    [DataMember(Name = "mediaType")]
    public MediaType MediaType { get; set; }

    /// <summary>
    /// Size in bytes; it reads 0 when absent.
    /// </summary>
    [DataMember(Name = "sizeBytes")]
    public long SizeBytes { get; set; }

    /// <summary>
    /// The slot number is kept as a string, not a number.
    /// </summary>
    [DataMember(Name = "slotNumber")]
    public String SlotNumber { get; set; }

    [DataMember(Name = "busProtocol")]
    public String BusProtocol { get; set; }

    [DataMember(Name = "state")]
    public PhysicalDiskState State { get; set; }

    [DataMember(Name = "isHotSpare")]
    public bool IsHotSpare { get; set; }
}
