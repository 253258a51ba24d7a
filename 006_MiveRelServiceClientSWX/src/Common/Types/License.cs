/*
 * Licence data: what a node reports about its installed licence, the flags for allowed features,
 * and the type and expiry read from a licence file.
 */
using System;

namespace MiveRel.Service.Client.Common.Types
{
    public class MiverelStorageNodeLicense
    {
        public bool LicenseNotInstalled { get; set; }
        public bool LicenseFree { get; set; }
        public bool LicenseTrial { get; set; }
        public int ActiveLicenseCount { get; set; }
        public int LicenseID { get; set; }
        public LicenseTypeEnum LicenseType { get; set; }
        public int LicenseTypeNumber { get; set; }
        public string LicensedPlugins { get; set; }
        public string UnlimitedPlugins { get; set; }
        public string MachineID { get; set; }
        /// <summary>
        /// Capacity limit in bytes, held as a long.
        /// </summary>
        public long MaxStorageCapacityBytes { get; set; }
        public string ProductName { get; set; }
        public string Organization { get; set; }
        public string UserName { get; set; }
        public int ServersPerLicense { get; set; }
        /// <summary>
        /// Nullable, so a licence can have no expiry date.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// SpdkNvmfAllowed appears both here and in Flags; the two are separate properties.
        /// </summary>
        public bool SpdkNvmfAllowed { get; set; }
        public LicenseFlags Flags { get; set; }
    }

    public class LicenseFlags
    {
        public bool BackupRepoAllowed { get; set; }
        public bool FileServicesAllowed { get; set; }
        public bool SpdkNvmfAllowed { get; set; }
        public bool SwVsanfAllowed { get; set; }
        public bool VcenterPluginAllowed { get; set; }
    }

    public class LicenseFileInfo
    {
        /// <summary>
        /// Here the type is text, unlike the enum on a node licence.
        /// </summary>
        public string LicenseType { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
