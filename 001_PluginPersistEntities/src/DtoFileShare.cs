/*
 * Maps a file share to the FileShare table. Id reads and writes the inherited Uid, and
 * PluginStorageContext ignores Uid, so only Id is mapped as the key column.
 */
using LanroLia.DTO;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PluginPersist.Entities
{
    [Table("FileShare")]
    public class DtoFileShare : DtoBase<string>
    {
        [Key]
        public string Id { get { return Uid; }  set { Uid = value; } }
        public string ShareUid { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DtoPersistFileShareType Type { get; set; }
        public DtoPersistFileShareState State { get; set; }
    }
}
