using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Summaries of the subscription state (LicenseState2.Summary) the console tells apart.
    /// </summary>
    public static class LicenseStateDetailSummary
    {
        /// <summary>
        /// No subscription has been activated.
        /// </summary>
        public const LicenseStatus UnlicensedOrInvalid = LicenseStatus.NotActivated;
    }
}
