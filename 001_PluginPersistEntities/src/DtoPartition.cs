/*
 * Maps a row of the Partition table that links one physical disk to one pool through DiskId and
 * PoolId. PluginStorageContext makes that pair unique, so a disk appears at most once per pool.
 */
using LanroLia.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Partition")]
    public class DtoPartition : DtoBase<string>
    {
        [Key]
        public string Id { get { return Uid; }  set { Uid = value; } }
        /// <summary>
        /// An int, because it must match DtoPool's int key.
        /// </summary>
        public int PoolId { get; set; } 
        public string DiskId { get; set; } = string.Empty;

        [ForeignKey("DiskId")]
        public virtual DtoPhysicalDisk? Disk { get; set; }

        [ForeignKey("PoolId")]
        public virtual DtoPool? Pool { get; set; }
    }
}
