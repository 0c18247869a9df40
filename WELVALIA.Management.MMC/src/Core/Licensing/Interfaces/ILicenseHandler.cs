using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Licensing.Interfaces
{
  /// <summary>
  /// Licensing contract. The online paths are Activate_LicenseKey for key-based products and
  /// Activate_Account_PhaseOne followed by PhaseTwo for account products; Activate_Offline takes a
  /// license file instead. The Consume and Release overloads work on units without a server call,
  /// with primary choosing between the Primary and Secondary pools of LicenseUnitType.
  /// </summary>
  public interface ILicenseHandler
  {
    /// <summary>
    /// Activates a product or it updates license data validity for an already registered product.
    /// </summary>
    /// <param name="licenseKey">License key (if account based, null or empty)</param>
    /// <param name="regAttributes">Dictionary containing registration data</param>
    /// <param name="language">Language identifier of product using language pack</param>
    /// <param name="displayName">Desired product instance name</param>
    /// <param name="fresh">Indicates that license has just been added, and that it shouldn't be dependent on a previous server opinion</param>
    ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh);

    /// <summary>
    /// Checks login / registration and (if valid) retrieves associated account licenses.
    /// </summary>
    ActivateResponse Activate_Account_PhaseOne(bool business, string email, string password);

    /// <summary>
    /// Retrieves license data associated with one specified license.
    /// Activates an account-based license, or updates license data validity for an already activated account-based license.
    /// </summary>
    /// <param name="selectedLicenseOrPoolId">Lic ID or Pool ID of the selected account-based license (if account product)</param>
    /// <param name="displayName">Desired product instance name</param>
    /// <param name="fresh">Indicates that license has just been added, and that it shouldn't be dependent on a previous server opinion</param>
    ActivateResponse Activate_Account_PhaseTwo(string selectedLicenseOrPoolId, string displayName, bool fresh);

    /// <summary>
    /// Activates a product or updates license data validity for an already registered product in offline mode.
    /// </summary>
    /// <param name="offlineLicFileContents">The file contents</param>
    ActivateResponse Activate_Offline(string offlineLicFileContents, Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary, List<string> offlineFeatures);

    /// <summary>
    /// Deactivates a product.
    /// </summary>
    DeactivateResponse Deactivate();

    /// <summary>
    /// Consume specified number of units. Server independent function.
    /// </summary>
    /// <param name="quantity">Number of units to consume</param>
    ResourcesResponse ConsumeUnits(uint quantity, bool primary);

    /// <summary>
    /// Consume specified usage units. Server independent function.
    /// </summary>
    ResourcesResponse ConsumeUnits(List<string> unitIDs, bool primary);

    /// <summary>
    /// Release specified number of units. Server independent function.
    /// </summary>
    /// <param name="quantity">Number of units to release</param>
    ResourcesResponse ReleaseUnits(uint quantity, bool primary);

    /// <summary>
    /// Release specified usage units. Server independent function.
    /// </summary>
    ResourcesResponse ReleaseUnits(List<string> unitIDs, bool primary);

    /// <summary>
    /// Gets a <see cref="LicenseInfo"/> object containing information about the registered license.
    /// </summary>
    LicenseInfo LicenseInfo { get; }

    /// <summary>
    /// Tries to fetch JSON from licensing server.
    /// </summary>
    /// <param name="displayName">Sets product instance name</param>
    LicenseInfo UpdateLicenseInfo(string displayName, Action silentReactivationCallback);

    /// <summary>
    /// Looks at the license server to decide whether or not a newer product version issues any entitlement to this user. Used in update checking reminder notification.
    /// </summary>
    NotifyOnUpgradeResponse NotifyOnUpgrade(string displayName);

    /// <summary>
    /// License identity containing licenses relevant to this product.
    /// </summary>
    LicenseIdentity LicenseIdentity { get; }

    /// <summary>
    /// Replaces the license identity in use. The optional flag, false by default, controls whether
    /// a problem with secondary units is allowed to fail the call.
    /// </summary>
    void SetLicenseIdentity(LicenseIdentity licenseIdentity, List<string> offlineFeatures, bool shouldNotFailOnSecondary = false);

    /// <summary>
    /// Sets the starting unit counts for offline consumption of the chosen pool; primary selects
    /// account-based units, otherwise product-internal units.
    /// </summary>
    void InitOfflineConsumption(LicenseResource units, bool primary);

    /// <summary>
    /// Set ID with which the communication with licensing is connected so it is easier to search in logs.
    /// </summary>
    string TraceID { set; }
  }
}
