using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// The mode of the offline OTP time window.
    /// </summary>
    public enum OfflineOTPModeUi
    {
        /// <summary>
        /// Cache means that the OWA filter is not able to verify OTPs and store the OTPs received from the user locally.
        /// When the SOLVEREN token server goes up, entered OTPs are verified with the server only if the time window of validity has not elapsed.
        /// </summary>
        [StringValue("Cache")]
        Cache,
        /// <summary>
        /// Allow mean that the OWA filter allows every OTP received if it is not able to connect to the SOLVEREN token server.
        /// </summary>
        [StringValue("Allow Access")]
        AllowAccess,
        /// <summary>
        /// Deny mean that if the OWA filter can’t connect to SOLVEREN token server, the user is not logged in.
        /// </summary>
        [StringValue("Deny Access")]
        DenyAccess
    }
}
