/*
 * Maps a storage pool to the Pool table. The database generates the int key on insert, and Name
 * must be unique.
 */
using LanroLia.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Pool")]
    public class DtoPool : DtoBase<int>
    {
        [Key]
        public int Id { get { return Uid; }  set { Uid = value; } }
        public string Name { get; set; } = string.Empty;
        public string Uuid { get; set; } = string.Empty;
        public string? FriendlyName { get; set; }
        public int Type { get; set; } 
        public bool LimitedSupport { get; set; } 
        public bool LimitForPoolCapacityUtilization { get; set; } 
        public int Version { get; set; } 

        /// <summary>
        /// Holds the Partition rows whose PoolId equals this Id. It is virtual so the lazy-loading
        /// proxies can fill it on first access.
        /// </summary>
        public virtual ICollection<DtoPartition>? Partitions { get; set; }
    }
}
