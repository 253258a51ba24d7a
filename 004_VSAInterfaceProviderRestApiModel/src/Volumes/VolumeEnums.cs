/*
 * Declares the volume type and availability enums, which Newtonsoft.Json reads and writes as their
 * EnumMember strings instead of numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Volumes {
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VirtualVolumeType {
        /// <summary>
        /// A Value string, not the member name, is the JSON text, so renaming a member keeps the
        /// wire format but editing a Value changes it.
        /// </summary>
        [EnumMember(Value = "swStandAlone")] MiveRelImageFile,
        [EnumMember(Value = "swHa")] MiveRelHa,
        [EnumMember(Value = "swSpdkStandAloneNvmf")] SpdkNvmf,
        [EnumMember(Value = "swSpdkHaNvmf")] SpdkNvmfHa,
    }


    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VirtualVolumeAvailabilityState {
        [EnumMember(Value = "unknown")] Unknown,
        [EnumMember(Value = "available")] Available,
        [EnumMember(Value = "unavailable")] Unavailable
    }
}
