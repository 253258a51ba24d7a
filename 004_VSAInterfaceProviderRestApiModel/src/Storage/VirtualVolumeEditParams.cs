/*
 * Requests a resize of a named virtual volume on a node to NewSizeBytes.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [System.Serializable]
    public class VirtualVolumeEditParams
    {
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "newSizeBytes")]
        public long NewSizeBytes { get; set; }
        /// <summary>
        /// DiskId has no DataMember, so it is not part of the JSON contract.
        /// </summary>
        public string DiskId { get; set; }
    }
}
