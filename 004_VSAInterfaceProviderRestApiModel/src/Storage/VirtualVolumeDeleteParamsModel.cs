/*
 * Names a virtual volume to delete by node, id and name, and says whether its data is removed too;
 * RemoveData is false unless the request sets it.
 */
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [System.Serializable]
    public class VirtualVolumeDeleteParamsModel
    {
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }
        [DataMember(Name = "virtualVolumeId")]
        public string VirtualVolumeId { get; set; }
        [DataMember(Name = "name")]
        public string VirtualVolumeName { get; set; }
        [DataMember(Name = "removeData")]
        [DefaultValue(false)]
        public bool RemoveData { get; set; }
    }
}
