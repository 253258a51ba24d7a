/*
 * Maps a physical disk to the Disks table. Id forwards to the inherited Uid, and partitions refer
 * to a disk by this string through their DiskId.
 */
using LanroLia.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Disks")]
    public class DtoPhysicalDisk : DtoBase<string>
    {
        [Key]
        public string Id { get { return Uid; }  set { Uid = value; } }

        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Serial and MediaType are nullable, so stored rows may lack them.
        /// </summary>
        public string? Serial { get; set; } 
        public string SlotNumber { get; set; } = string.Empty;
        public string BusProtocol { get; set; } = string.Empty;
        public DtoPersistMediaType? MediaType { get; set; } 
        public long SizeBytes { get; set; } 
        public bool IsHotSpare { get; set; } 
    }
}
