/*
 * Pairs a device number with a UUID string. Both are required, and the ushort type limits the
 * number to 0 through 65535.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract]
public class NvmfHaDeviceIdentity
{
    [DataMember(Name = "deviceId", IsRequired = true)]
    public ushort DeviceId { get; set; }

    [DataMember(Name = "uuid", IsRequired = true)]
    public string Uuid { get; set; } = string.Empty;
}
