/*
 * Lists the node ids whose disks should be rescanned; when the body omits nodesIds the list stays
 * empty rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [System.Serializable]
    public class RescanDisksParams
    {
        [DataMember(Name = "nodesIds")]
        public IEnumerable<string> NodesIds { get; set; } = new List<string>();
    }
}
