/*
 * Carries a request to rebuild one storage pool, naming the node, the disks to remove and the
 * disks to put in their place, with a replace flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [System.Serializable]
    public class RebuildPoolParams
    {
        /// <summary>
        /// Validation rejects null, empty or whitespace-only ids, so a body without poolId fails
        /// even though the property starts as an empty string.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [DataMember(Name = "poolId")]
        public string PoolId { get; set; } = string.Empty;

        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }

        [DataMember(Name = "removeDisks")]
        public List<string> RemoveDisks { get; set; }

        [DataMember(Name = "replacementDisks")]
        public List<string> ReplacementDisks { get; set; }

        [DataMember(Name = "replace")]
        public bool Replace { get; set; }
    }
}
