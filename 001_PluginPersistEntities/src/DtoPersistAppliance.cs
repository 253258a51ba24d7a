/*
 * Maps an appliance node to the Appliance table. NodeId is stored in the column named Id and
 * serves as the key. PluginStorageContext ignores the inherited Uid, so it gets no column of its
 * own.
 */
using LanroLia.DTO;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("Appliance")]
    public class DtoPersistAppliance : DtoBase<string>
    {
        [Key]
        [Column("Id")]
        public string NodeId { get; set; } = string.Empty;

        public string Ip { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string NodeName { get; set; } = string.Empty;
        public string SShPublicKey { get; set; } = string.Empty;
        public long Capacity { get; set; } 
    }
}
