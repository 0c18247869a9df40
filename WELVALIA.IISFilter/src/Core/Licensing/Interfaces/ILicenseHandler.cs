/*
 * Defines the licensing enums and the contract for a license handler that activates, deactivates
 * and meters licenses. Activation comes in three forms: a license key with registration
 * attributes, an account flow split into a credentials phase and a phase that takes the chosen
 * license or pool ID, and offline activation from license file contents. Units are consumed or
 * released either by count or by a list of unit IDs. A bool `primary` picks between the primary
 * and secondary units that LicenseUnitType names.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum LicenseContainerType
    {
        Product,
        Bundle,
        Service,
        Package
    }

    public enum LicenseDescription
    {
        [StringValue("")]
        Hide,
        [StringValue("Full")]
        Full,
        [StringValue("Trial")]
        Trial,
        [StringValue("Not for resale")]
        NotForResale,
        [StringValue("Multiple licenses")]
        Multiple
    }

    /// <summary>
    /// Several enums here carry a StringValue attribute that attaches a display text to each
    /// member, and the text can differ from the member name (NotForResale is "Not for resale").
    /// </summary>
    public enum LicenseModelState
    {
        [StringValue("Inactive")]
        Inactive,
        [StringValue("Free or Trial")]
        FreeOrTrial,
        [StringValue("Productive")]
        Productive,
        [StringValue("Extended")]
        Extended,
        [StringValue("Expired")]
        Expired,
        [StringValue("Suspended")]
        Suspended,
        [StringValue("Unsubscribed")]
        Unsubscribed,
        [StringValue("Canceled")]
        Canceled
    }

    public enum LicenseModelType
    {
        [StringValue("Traditional")]
        Traditional,
        [StringValue("Freemium")]
        Freemium,
        [StringValue("Subscription")]
        Subscription,
        [StringValue("Msp")]
        Msp
    }

    public enum LicenseProgram
    {
        [StringValue("Full")]
        Full,
        [StringValue("Trial")]
        Trial,
        [StringValue("Not for resale")]
        NotForResale
    }

    /// <summary>
    /// Values combine bitwise: All equals 3, the OR of Primary (1) and Secondary (2), and None (0)
    /// is the empty combination.
    /// </summary>
    [Flags]
    public enum LicenseUnitType
    {
        None = 0,
        Primary = 1,
        Secondary = 2,
        All = Primary | Secondary,
    }
    
    public interface ILicenseHandler
    {
        ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh);
        ActivateResponse Activate_Account_PhaseOne(bool business, string email, string password);
        ActivateResponse Activate_Account_PhaseTwo(string selectedLicenseOrPoolId, string displayName, bool fresh);
        /// <summary>
        /// Offline activation takes one uint-to-uint function for primary units and another for
        /// secondary units. It also takes a list of feature names, which SetLicenseIdentity
        /// receives as well.
        /// </summary>
        ActivateResponse Activate_Offline(string offlineLicFileContents, Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary, List<string> offlineFeatures);
        DeactivateResponse Deactivate();
        ResourcesResponse ConsumeUnits(uint quantity, bool primary);
        ResourcesResponse ConsumeUnits(List<string> unitIDs, bool primary);
        ResourcesResponse ReleaseUnits(uint quantity, bool primary);
        ResourcesResponse ReleaseUnits(List<string> unitIDs, bool primary);
        LicenseInfo LicenseInfo { get; }
        LicenseInfo UpdateLicenseInfo(string displayName, Action silentReactivationCallback);
        NotifyOnUpgradeResponse NotifyOnUpgrade(string displayName);
        LicenseIdentity LicenseIdentity { get; }
        /// <summary>
        /// shouldNotFailOnSecondary defaults to false, so callers that omit it get the false case.
        /// </summary>
        void SetLicenseIdentity(LicenseIdentity licenseIdentity, List<string> offlineFeatures, bool shouldNotFailOnSecondary = false);
        void InitOfflineConsumption(LicenseResource units, bool primary);
        /// <summary>
        /// TraceID is write-only on the interface, so callers can assign it but cannot read it back
        /// through this contract.
        /// </summary>
        string TraceID { set; }
    }

    public enum RegAttrInputType
    {
        Text,
        Textarea,
        Checkbox,
        Country,
        Meta
    }
}
