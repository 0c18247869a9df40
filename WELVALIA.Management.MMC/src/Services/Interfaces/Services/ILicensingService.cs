/*
 * Plain interface, with no WCF attributes, covering user usage counts, license information and
 * state, and activation by license key, business account or offline license file.
 */
using System.Collections.Generic;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    public interface ILicensingService {
        DTOs.UsageInfo GetUsageInfo(bool forceUpdate);
        /// <summary>
        /// Success comes back as the bool, and failDetail is an out parameter, so every
        /// implementation must assign it before returning.
        /// </summary>
        bool NotifyUsersAdded(DTOs.UsageInfo added, out string failDetail);
        bool NotifyUsersRemoved(DTOs.UsageInfo removed, out string failDetail);
        /// <summary>
        /// Callers may omit the argument, and it then arrives as null.
        /// </summary>
        LicenseInfo GetLicenseInfo(bool? isActivatedInternal = null);
        LicenseInfo UpdateLicenseInfo();
        LicenseStatus GetLicenseStateSummary(bool forceUpdate);
        LicenseState2 GetLicenseStateDetail(bool forceUpdate);
        bool IsActivatedInternal(bool hard = false);
        bool IsActivatedInternalOld();
        ActivationType GetActivationType();
        /// <summary>
        /// Read-only property; the interface declares no setter.
        /// </summary>
        bool Offline { get; }
        void RecountUsers();
        ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string,string> regAttributes, bool fresh);
        /// <summary>
        /// Only phase one receives the account email and password.
        /// </summary>
        ActivateResponse Activate_BusinessAccount_PhaseOne(string email, string password);
        /// <summary>
        /// Phase two takes a selected license pool name and the fresh flag.
        /// </summary>
        ActivateResponse Activate_BusinessAccount_PhaseTwo(string selectedLicensePool, bool fresh);
        ActivateResponse Activate_Offline(string offlineLicFileContents );
        DeactivateResponse Deactivate();
        NotifyOnUpgradeResponse NotifyOnUpgrade();
        void RefreshLicenseForSmsUsageIfNecessarry();
        void SendFeedback(string text, string email);
        
    }
}
