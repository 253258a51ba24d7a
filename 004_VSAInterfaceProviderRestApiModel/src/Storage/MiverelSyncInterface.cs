/*
 * Describes one synchronization interface of an appliance: its type, target, IP address and port,
 * and whether it is down.
 */
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class MiverelSyncInterface
    {
        /// <summary>
        /// Serialized as nodeName even though the property is ApplianceName.
        /// </summary>
        [DataMember(Name = "nodeName")]
        public string ApplianceName { get; set; }
        [DataMember(Name = "type")]
        public SyncInterfaceType Type { get; set; }
        [DataMember(Name = "target")]
        public string Target { get; set; }
        [DataMember(Name = "ip")]
        public string Ip { get; set; }
        [DataMember(Name = "port")]
        public int Port { get; set; }
        [DataMember(Name = "isDown")]
        public bool IsDown { get; set; }
    }
}
