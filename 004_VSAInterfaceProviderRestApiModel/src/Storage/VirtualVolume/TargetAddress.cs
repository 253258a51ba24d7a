/*
 * One IP and port pair. The IP must be non-empty and pass IpValue(true), while the port has no
 * check and reads 0 when absent.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class TargetAddress
{
    [DataMember(Name = "ip")]
    [Required(AllowEmptyStrings = false)]
    [IpValue(true)]
    public string Ip { get; set; } = string.Empty;

    [DataMember(Name = "port")]
    public int Port { get; set; }
}
