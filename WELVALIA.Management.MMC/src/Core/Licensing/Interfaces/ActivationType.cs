/*
 * Licence activation kinds, each tagged with a StringValue equal to its member name.
 */
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum ActivationType
    {
        [StringValue("None")]
        None = 0,
        [StringValue("LicenseKey")]
        LicenseKey = 1,
        [StringValue("BusinessAccount")]
        BusinessAccount = 2,
        [StringValue("MspAdministrator")]
        MspAdministrator = 3,
        [StringValue("Offline")]
        Offline = 4,
        [StringValue("OldLicenseUpgrade")]
        OldLicenseUpgrade = 5,
        [StringValue("HomeUser")]
        HomeUser = 6,
        [StringValue("SecurityAdmin")]
        SecurityAdmin = 7,
        /// <summary>
        /// Unknown is 999, far from the 0 to 7 run, so new kinds can be added before it without
        /// renumbering.
        /// </summary>
        [StringValue("Unknown")]
        Unknown = 999,
    }
}
