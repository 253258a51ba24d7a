/*
 * Lists the disks to wipe, each identified by disk name plus node id.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

[System.Serializable]
[DataContract]
public class WipeDisksParams
{
    /// <summary>
    /// Required rejects only null here; an empty list passes, and an omitted member leaves the
    /// empty default.
    /// </summary>
    [DataMember(Name = "disks", IsRequired = true)]
    [Required]
    public IEnumerable<DiskIdentity> Disks { get; set; } = Enumerable.Empty<DiskIdentity>();
}

public class DiskIdentity
{
    /// <summary>
    /// Both fields reject null, empty or whitespace-only strings.
    /// </summary>
    [DataMember(Name = "diskName", IsRequired = true)]
    [Required(AllowEmptyStrings = false)]
    public string DiskName { get; set; } = string.Empty;

    [DataMember(Name = "nodeId", IsRequired = true)]
    [Required(AllowEmptyStrings = false)]
    public string NodeId { get; set; } = string.Empty;
}
