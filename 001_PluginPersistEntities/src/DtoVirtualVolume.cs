/*
 * Maps a virtual volume to the Lun table. The pair of Name and Target must be unique across rows.
 */
using LanroLia.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Lun")]
    public class DtoVirtualVolume : DtoBase<string>
    {
        [Key]
        public string Id { get { return Uid; }  set { Uid = value; } }
        public string Name { get; set; } = string.Empty;
        public string Target { get; set; } = string.Empty;
        public string SerialId { get; set; } = string.Empty;
        public DtoPersistVirtualVolumeType Type { get; set; }
        public DtoPersistVirtualVolumeState State { get; set; }
        /// <summary>
        /// Holds the LunPartner rows whose LunId equals this Id. PluginStorageContext sets cascade
        /// delete on this link, and the property is virtual so the proxies can load it lazily.
        /// </summary>
        public virtual ICollection<DtoVirtualVolumePartner>? Partners { get; set; }
    }
}
