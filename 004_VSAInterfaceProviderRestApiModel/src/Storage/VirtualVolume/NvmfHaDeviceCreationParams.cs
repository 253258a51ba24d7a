/*
 * Requests creation of an HA NVMe-oF device between a local and a partner node: serial number,
 * BDevAioName, HA device name, a device identity, both HA node numbers and one creation config per
 * side.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume
{
    [DataContract]
    public class NvmfHaDeviceCreationParams
    {
        [Required(AllowEmptyStrings = false)]
        [DataMember(Name = "serialNumber")]
        public string SerialNumber { get; set; } = string.Empty;
        
        [Required(AllowEmptyStrings = false)]
        [NameValue]
        [DataMember(Name = "bDevAioName")]
        public string BDevAioName { get; set; } = string.Empty;
        
        [Required(AllowEmptyStrings = false)]
        [NameValue]
        [DataMember(Name = "haDeviceName", IsRequired = true)]
        public string HaDeviceName { get; set; } = string.Empty;
        /// <summary>
        /// The identity and both creation configs have no initializer and stay null unless
        /// supplied.
        /// </summary>
        [DataMember(Name = "deviceIdentity", IsRequired = true)]
        public NvmfHaDeviceIdentity DeviceIdentity { get; set; }
        [DataMember(Name = "localHaNodeId", IsRequired = true)] public int LocalHaNodeId { get; set; }
        /// <summary>
        /// Written as PartnerHaNodeId with a capital P; Newtonsoft matches names ignoring case when
        /// reading, so partnerHaNodeId is still accepted.
        /// </summary>
        [DataMember(Name = "PartnerHaNodeId", IsRequired = true)] public int PartnerHaNodeId { get; set; }
        [DataMember(Name = "localCreationConfig", IsRequired = true)] public HaNvmfPartnerCreationConfig LocalCreationConfig { get; set; }

        [DataMember(Name = "partnerCreationConfig", IsRequired = true)] public HaNvmfPartnerCreationConfig PartnerCreationConfig { get; set; }
    }
}
