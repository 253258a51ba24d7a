/*
 * Describes a slot's media type and its disks, and exposes their ids as a derived list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class TargetDevicesInfo
{
    [DataMember(Name = "slotNumber", IsRequired = true)]
    public string SlotNumber { get; set; } = string.Empty;

    [DataMember(Name = "mediaType")]
    public MediaType MediaType { get; set; }

    /// <summary>
    /// Has no setter and builds a fresh list from Disks on each read; for example, two disks with
    /// ids a and b give [a, b].
    /// </summary>
    [DataMember(Name = "disksIds")]
    public IReadOnlyCollection<string> DisksIds => Disks.Select(p => p.Id).ToList();

    [DataMember(Name = "disks")]
    public IReadOnlyCollection<PhysicalDisk> Disks { get; set; } = new List<PhysicalDisk>();
}
