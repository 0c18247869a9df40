using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Licensing.Interfaces
{
    /// <summary>
    /// Activation, unit consumption and subscription-state operations for a single product
    /// instance.
    /// </summary>
    public interface ILicenseHandler
    {
        /// <summary>
        /// Activation by key; when the response is RegistrationNeeded, the call is repeated with
        /// regAttributes filled in, keyed by RegistrationAttribute.Key.
        /// </summary>
        ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh);

        /// <summary>
        /// Online activation using Business Account or Home Account (HomeUser).
        /// </summary>
        ActivateResponse Activate_Account_PhaseOne(bool business, string email, string password);

        /// <summary>
        /// Second phase after PhaseOne; the ID comes from the LicensePools returned by PhaseOne.
        /// </summary>
        ActivateResponse Activate_Account_PhaseTwo(string selectedLicenseOrPoolId, string displayName, bool fresh);

        /// <summary>
        /// Offline activation.
        /// </summary>
        /// <param name="offlineLicFileContents">.lic file body.</param>
        /// <param name="overusageFactorComputeFuncPrimary">From total number of resources provided by the offline session. Must be specified by the client app.</param>
        /// <param name="overusageFactorComputeFuncSecondary">From total number of resources provided by the offline session. Must be specified by the client app.</param>
        /// <param name="offlineFeatures">Needed for Support Center generated offline content.</param>
        ActivateResponse Activate_Offline(string offlineLicFileContents, Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary, List<string> offlineFeatures);

        /// <summary>
        /// Ends the activation of this product instance.
        /// </summary>
        DeactivateResponse Deactivate();

        /// <summary>
        /// Take units. This Product Instance does not have any units upon activation.
        /// </summary>
        ResourcesResponse ConsumeUnits(uint quantity, bool primary);

        /// <summary>
        /// When the customer wants to use specified units and can't release a given unit unless its main purpose is accomplished.
        /// </summary>
        ResourcesResponse ConsumeUnits(List<string> unitIDs, bool primary);

        /// <summary>
        /// Release specified number of units.
        /// </summary>
        ResourcesResponse ReleaseUnits(uint quantity, bool primary);

        /// <summary>
        /// Release specified units. These units were assigned due to some criteria by the client (e.g. when connected to server).
        /// </summary>
        ResourcesResponse ReleaseUnits(List<string> unitIDs, bool primary);

        /// <summary>
        /// Last known subscription state, without a server call.
        /// </summary>
        LicenseInfo LicenseInfo { get; }
        /// <summary>
        /// Refreshes the state; the callback is invoked when a silent reactivation happens.
        /// </summary>
        LicenseInfo UpdateLicenseInfo(string displayName, Action silentReactivationCallback);

        /// <summary>
        /// Notifies that the product has been upgraded, under the given display name.
        /// </summary>
        NotifyOnUpgradeResponse NotifyOnUpgrade(string displayName);

        /// <summary>
        /// The current identity, which can be persisted and later passed back to
        /// SetLicenseIdentity.
        /// </summary>
        LicenseIdentity LicenseIdentity { get; }

        /// <summary>
        /// To be used when there is need to re-use a LicenseIdentity previously obtained by GetLicenseIdentity.
        /// </summary>
        void SetLicenseIdentity(LicenseIdentity licenseIdentity, List<string> offlineFeatures, bool shouldNotFailOnSecondary = false);

        /// <summary>
        /// If the LicenseIdentity has been activated Offline, we need to initialize LicenseHandler with its offline units.
        /// </summary>
        void InitOfflineConsumption(LicenseResource units, bool primary);

        /// <summary>
        /// Write-only trace identifier used for problem diagnostics.
        /// </summary>
        string TraceID { set; }
    }
}
