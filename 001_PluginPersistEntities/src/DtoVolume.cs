/*
 * Maps a volume to the Volume table. The database generates the int key on insert, and Name must
 * be unique.
 */
using LanroLia.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Volume")]
    public class DtoVolume : DtoBase<int>
    {
        [Key]
        public int Id { get { return Uid; }  set { Uid = value; } }
        public string Name { get; set; } = string.Empty;
        public string Uuid { get; set; } = string.Empty;
        /// <summary>
        /// A plain string with no foreign key, so nothing in the model ties it to a DtoPool row.
        /// </summary>
        public string Pool { get; set; } = string.Empty;
        public string MountPoint { get; set; } = string.Empty;
        public bool IsStandard { get; set; } 
        public bool IsRaw { get; set; } 
        public bool LimitedSupport { get; set; } 
    }
}
