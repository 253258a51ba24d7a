/*
 * Maps a partner entry of a virtual volume to the LunPartner table. LunId holds the owning
 * volume's Id, and Volume navigates to that row.
 */
using LanroLia.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("LunPartner")]
    public class DtoVirtualVolumePartner : DtoBase<string>
    {
        [Key]
        public string Id { get { return Uid; }  set { Uid = value; } }
        public string Name { get; set; } = string.Empty;
        public string Target { get; set; } = string.Empty;
        public string ApplianceIp { get; set; } = string.Empty;
        public string NodeId { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the other strings, LunId has no default. When a partner is added through a
        /// volume's Partners collection, EF sets LunId from the volume's key.
        /// </summary>
        public string LunId { get; set; }

        [ForeignKey("LunId")]
        public virtual DtoVirtualVolume? Volume { get; set; }
    }
}
