/*
 * Reports a storage node's licence state as one JSON object: install flags, product and counts,
 * capacity limits in bytes, expiry, and a nested LicenseFlags object of per-feature permissions.
 * Every value is set by whoever fills the model; no member computes or checks another.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class StorageNodeLicense
    {
        [DataMember(Name = "licenseManagerActive")]
        public bool IsLicenseManagerActive { get; set; }

        [DataMember(Name = "licenseInstalled")]
        public bool LicenseInstalled { get; set; }

        [DataMember(Name = "productName")]
        public string LicenseName { get; set; }

        [DataMember(Name = "activeLicenseCount")]
        public int ActiveLicenseCount { get; set; }

        /// <summary>
        /// Kept as its own member beside LicenseInstalled; nothing here keeps the two opposite, so
        /// both can be true or both false.
        /// </summary>
        [DataMember(Name = "licenseNotInstalled")]
        public bool LicenseNotInstalled { get; set; }

        [DataMember(Name = "serversPerLicense")]
        public int ServersPerLicense { get; set; }

        [DataMember(Name = "licensedPlugins")]
        public string LicensedPlugins { get; set; }

        [DataMember(Name = "licenseId")]
        public int LicenseID { get; set; }

        /// <summary>
        /// Starts as a fresh LicenseFlags with every permission false, so the member is not null
        /// when the input leaves flags out.
        /// </summary>
        [DataMember(Name = "flags")]
        public LicenseFlags Flags { get; set; } = new LicenseFlags();

        /// <summary>
        /// Capacity values are byte counts in 64-bit fields; for example 10 TiB is 10995116277760
        /// bytes, which would not fit in an int.
        /// </summary>
        [DataMember(Name = "maxStorageCapacityBytes")]
        public long MaxStorageCapacityBytes { get; set; }

        [DataMember(Name = "usedStorageCapacityBytes")]
        public long UsedStorageCapacityBytes { get; set; }

        [DataMember(Name = "type")]
        public GeneralLicenseType LicenseType { get; set; }

        /// <summary>
        /// Carried alongside LicenseType with no conversion between the two in this class.
        /// </summary>
        [DataMember(Name = "licenseTypeNumber")]
        public int LicenseTypeNumber { get; set; }

        [DataMember(Name = "haLicenseInstalled")]
        public bool HaLicenseInstalled { get; set; }

        /// <summary>
        /// Nullable, so a licence without an expiry is written as null; the named converter handles
        /// the date format.
        /// </summary>
        [JsonConverter(typeof(JsonDateTimeConverter))]
        [DataMember(Name = "expirationDate")]
        public DateTime? ExpirationDate { get; set; }

        [DataMember(Name = "standaloneLimited")]
        public bool StandaloneLimited { get; set; }

        [DataMember(Name = "haLimited")]
        public bool HALimited { get; set; }
    }

    [DataContract]
    public class LicenseFlags
    {
        [DataMember(Name = "fileServicesAllowed")]
        public bool FileServicesAllowed { get; set; }

        [DataMember(Name = "vcenterPluginAllowed")]
        public bool VcenterPluginAllowed { get; set; }

        [DataMember(Name = "backupRepoAllowed")]
        public bool BackupRepoAllowed { get; set; }

        [DataMember(Name = "swVsanAllowed")]
        public bool SwVsanfAllowed { get; set; }

        [DataMember(Name = "spdkNvmfAllowed")]
        public bool SpdkNvmfAllowed { get; set; }

        [DataMember(Name = "vtlAllowed")]
        public bool VtlAllowed { get; set; }

        /// <summary>
        /// HaAllowed is exchanged under the name spdkNvmfHaAllowed.
        /// </summary>
        [DataMember(Name = "spdkNvmfHaAllowed")]
        public bool HaAllowed { get; set; }
    }
}
