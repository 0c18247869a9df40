/*
 * Activation kinds, each tagged with a StringValue equal to its name so StringEnums can turn it
 * into text and back; members take 0 to 7, and Unknown takes 999.
 */
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum ActivationType
    {
        /// <summary>
        /// None is 0, the default enum value, and LicenseIdentity.Clear resets to it.
        /// </summary>
        [StringValue("None")]
        None,
        [StringValue("LicenseKey")]
        LicenseKey,
        [StringValue("BusinessAccount")]
        BusinessAccount,
        [StringValue("MspAdministrator")]
        MspAdministrator,
        [StringValue("Offline")]
        Offline,
        [StringValue("OldLicenseUpgrade")]
        OldLicenseUpgrade,
        [StringValue("HomeUser")]
        HomeUser,
        [StringValue("SecurityAdmin")]
        SecurityAdmin,
        [StringValue("Unknown")] // If current activation is not successful.
        Unknown = 999
    }
}
