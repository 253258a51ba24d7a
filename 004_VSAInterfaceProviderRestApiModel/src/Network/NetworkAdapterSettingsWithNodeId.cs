/*
 * Extends NetworkAdapterSettings with a node id, serialized as nodeId and starting as an empty
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network
{
    [Serializable]
    [DataContract]
    public class NetworkAdapterSettingsWithNodeId : NetworkAdapterSettings
    {
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; } = String.Empty;
    }
}
