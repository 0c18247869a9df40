using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    /// <summary>
    /// Subscription URLs that need to be displayed in some cases.
    /// </summary>
    [DataContract]
    public class UrlInfo
    {
        /// <summary>
        /// Every string starts empty rather than null, so placeholder replacement can run on a new
        /// instance.
        /// </summary>
        public UrlInfo()
        {
            AdditionalArguments = "";
            ActivationLink = "";
            RenewLink = "";
            SupportLink = "";
            Username = "";
            DistGuid = "";
        }

        /// <summary>
        /// Additional arguments for URLs including <c>{dguid}</c> and <c>{username}</c> placeholders.
        /// </summary>
        [DataMember]
        public string AdditionalArguments { get; set; }

        /// <summary>
        /// URL for activating additional subscription.
        /// </summary>
        [DataMember]
        public string ActivationLink { get; set; }

        /// <summary>
        /// URL for opening the E-Shop for subscription renewal.
        /// </summary>
        [DataMember]
        public string RenewLink { get; set; }

        /// <summary>
        /// URL for the Support Center and Customer Portal.
        /// </summary>
        [DataMember]
        public string SupportLink { get; set; }

        /// <summary>
        /// E.g. for MSP administrators. <c>{username}</c> part of URLs should be replaced for <c>Username</c>.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// The <c>{dguid}</c> part of URLs should be replaced for <c>DistGuid</c>.
        /// </summary>
        [DataMember]
        public string DistGuid { get; set; }
    }

    /// <summary>
    /// Various subscription information combined for displaying in product UIs.
    /// </summary>
    [DataContract]
    public class DisplayInfo
    {
        /// <summary>
        /// The defaults are Traditional, Inactive and Hide, each the first member of its enum.
        /// </summary>
        public DisplayInfo()
        {
            LicenseId = "";
            LicensePoolId = "";
            Username = "";
            Company = "";
            Site = "";
            MspCompany = "";
            MspCustomer = "";
            LicenseModelType = LicenseModelType.Traditional;
            LicenseModelState = LicenseModelState.Inactive;
            LicenseDescription = LicenseDescription.Hide;
        }

        /// <summary>
        /// Public license ID.
        /// </summary>
        [DataMember]
        public string LicenseId { get; set; }

        /// <summary>
        /// License pool ID.
        /// </summary>
        [DataMember]
        public string LicensePoolId { get; set; }

        /// <summary>
        /// Licensee name.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// Company name for Business or Security level account.
        /// </summary>
        [DataMember]
        public string Company { get; set; }

        /// <summary>
        /// Site name for Business or Security level account.
        /// </summary>
        [DataMember]
        public string Site { get; set; }

        /// <summary>
        /// For MSP licenses.
        /// </summary>
        [DataMember]
        public string MspCompany { get; set; }

        /// <summary>
        /// For MSP licenses.
        /// </summary>
        [DataMember]
        public string MspCustomer { get; set; }

        /// <summary>
        /// Subscription type.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription type. Possible values: 0 - traditional, 1 - freemium, 2 - subscription, 3 - msp.")]
        public LicenseModelType LicenseModelType { get; set; }

        /// <summary>
        /// Subscription state.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription state. Possible values: 0 - inactive, 1 - free or trial, 2 - productive, 3 - extended, 4 - expired, 5 - suspended, 6 - unsubscribed, 7 - canceled.")]
        public LicenseModelState LicenseModelState { get; set; }

        /// <summary>
        /// Subscription description.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription description. Possible values: 0 - hide, 1 - full, 2 - trial, 3 - not for resale, 4 - multiple subscriptions.")]
        public LicenseDescription LicenseDescription { get; set; }
    }

    /// <summary>
    /// Especially for Self Service API.
    /// </summary>
    [KnownType(typeof(ProductInstancePermissions))]
    [DataContract]
    public class ProductInstanceInfo
    {
        /// <summary>
        /// Expiration date.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription(s) aggregate expiry date.")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Consumption information.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription(s) consumption information.")]
        public LicenseResource Resource { get; set; }

        /// <summary>
        /// Consumption by this product instance.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription(s) consumption by this product instance.")]
        public int ThisInstanceConsume { get; set; }

        /// <summary>
        /// URLs for distinct action.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription related URLs to display to user in various situations.")]
        public UrlInfo UrlInfo { get; set; }

        /// <summary>
        /// Name that can help user find out particular ProductInstance (Used in EBA).
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Name that can help user to find out particular product instance in list of all his product instances (e.g. in EBA).")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Various information combined for displaying in product UIs.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Various subscription information to display to user.")]
        public DisplayInfo DisplayInfo { get; set; }

        /// <summary>
        /// List of features.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Product features available in the current subscription state.")]
        public List<string> Features { get; set; }

        /// <summary>
        /// In case the Product instance has been deactivated on backend.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Whether the product instance was deactivated on the backend.")]
        public bool Deactivated { get; set; }

        /// <summary>
        /// Throws when Features is null; ProductInstancePermissions always sets it, but a plain
        /// ProductInstanceInfo does not.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ExpiryDate: {0}; Resource: {1}; UrlInfo: {2}; DisplayInfo: {3}; Features: {4}, Deactivated: {5}", ExpiryDate, Resource, UrlInfo, DisplayInfo, string.Join(", ", Features.ConvertAll(f => f.ToString()).ToArray()), Deactivated);
        }
    }

    /// <summary>
    /// Optimized for offline activation.
    /// </summary>
    [DataContract]
    public class ProductInstancePermissions : ProductInstanceInfo
    {
        /// <summary>
        /// Starts in the cleared state so no member is null after construction.
        /// </summary>
        public ProductInstancePermissions()
        {
            Clear();
        }

        /// <summary>
        /// Replaces the nested objects with new instances instead of reusing the old ones, so
        /// references held elsewhere still see the old values.
        /// </summary>
        public void Clear()
        {
            PermissionsExpiration = null;
            ExpiryDate = null;
            UrlInfo = new UrlInfo();
            Resource = new LicenseResource();
            DisplayName = "";
            Features = new List<string>();
            DisplayInfo = new DisplayInfo();
            Deactivated = false;
            ThisInstanceConsume = 0;
        }

        /// <summary>
        /// Unlike Clear, this keeps UrlInfo, DisplayName, ThisInstanceConsume and
        /// PermissionsExpiration; Features is emptied in place, so other holders of the same list
        /// see it empty too.
        /// </summary>
        public void Deactivate()
        {
            ExpiryDate = null;
            Resource = new LicenseResource();
            Features.Clear();
            DisplayInfo = new DisplayInfo();
            Deactivated = true;
        }

        /// <summary>
        /// Expiry of these cached permissions, apart from the subscription ExpiryDate.
        /// </summary>
        [DataMember]
        public DateTime? PermissionsExpiration { get; set; }
    }

    /// <summary>
    /// Result of refreshing the subscription state, covering both the primary and the secondary
    /// product instance.
    /// </summary>
    [DataContract]
    public class LicenseInfo
    {
        /// <summary>
        /// Error.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("If filled, reason why the subscription update did not succeed.")]
        public string Error { get; set; }

        /// <summary>
        /// Last update of the subscription state.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Last update of the subscription state.")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Primary PI info.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Information about primary subscription(s).")]
        public ProductInstanceInfo ProductInstance_Primary { get; set; }

        /// <summary>
        /// Secondary product instance info, in the same shape as the primary.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Information about secondary subscription(s).")]
        public ProductInstanceInfo ProductInstance_Secondary { get; set; }

        /// <summary>
        /// Application specific code.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Application specific code.")]
        public uint ApplicationCode { get; set; }

        /// <summary>
        /// Application specific trace ID for problem diagnostic purposes.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Application trace identifier for problem diagnostic purposes.")]
        public string TraceID { get; set; }

        /// <summary>
        /// A null or empty Error prints as "&lt;empty&gt;"; the other members print through their
        /// own ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Error: {0}, ProductInstance_Primary: {1}, ProductInstance_Secondary: {2}, ApplicationCode: {3}, TraceID: {4}", !string.IsNullOrEmpty(Error) ? Error : "<empty>", ProductInstance_Primary, ProductInstance_Secondary, ApplicationCode, TraceID);
        }
    }

    /// <summary>
    /// Registration attribute used when ActivateLicenseKey returns Type = RegistrationNeeded in ActivateResponse.
    /// </summary>
    [DataContract]
    public class RegistrationAttribute
    {
        /// <summary>
        /// Identifier to be used when filling in the attribute value.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Id of registration attribute, which the activation requires from client app.")]
        public string Key { get; set; }

        /// <summary>
        /// Name that can be displayed to user when asking for filling in the attribute value.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Display name of registration attribute.")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Name that can be displayed to user when asking for filling in the same attribute again (when Confirmed is true).
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Display name of registration attribute for confirmation (when Confirmed is true).")]
        public string ConfirmDisplayName { get; set; }

        /// <summary>
        /// Type of the attribute.
        /// 0 - Text input.
        /// 1 - Textarea input.
        /// 2 - Checkbox input.
        /// 3 - Country selection.
        /// 4 - Meta attribute whose value cannot be generated by user and is generated by the system.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Input type of registration attribute (text - 0, textarea - 1, checkbox - 2, country - 3, meta - 4).")]
        public RegAttrInputType InputType { get; set; }

        /// <summary>
        /// Whether the attribute must be filled in.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("True if attribute is required.")]
        public bool Required { get; set; }

        /// <summary>
        /// The default value to be put in when asking user for the attribute value.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Default value of registration attribute.")]
        public string Default { get; set; }

        /// <summary>
        /// Regular expression to use when validating user input.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Regular expression limiting possible values of registration attribute.")]
        public string Regex { get; set; }

        /// <summary>
        /// Whether user must fill in the attribute twice and the values must be equal (e.g. for e-mail confirmation).
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("True if confirmation of provided value and validation on equality is required.")]
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Number of subscription resources (units).
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicenseItem))]
    public class LicenseResource
    {
        /// <summary>
        /// Already consumed.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Already consumed units.")]
        public uint Consumed { get; set; }

        /// <summary>
        /// Free units available.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Free units available.")]
        public uint Free { get; set; }

        /// <summary>
        /// Total.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Total amount of units.")]
        public uint Total { get; set; }

        /// <summary>
        /// Units available for offline activation.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Units available for offline activation.")]
        public uint Offline { get; set; }
    }

    /// <summary>
    /// Number of subscription resources (units) specified for a product.
    /// </summary>
    [DataContract]
    public class LicenseItem : LicenseResource
    {
        /// <summary>
        /// Display product name.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Display name of the product that the subscription item contains units for.")]
        public string Product { get; set; }

        /// <summary>
        /// Product code.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Numeric code of the product that the subscription item contains units for.")]
        public uint ProductCode { get; set; }

        /// <summary>
        /// In the case of another product than the product who is handling the license (e.g. Business Plus).
        /// Should there be more than one item in the License.LicenseItems, this is a resource intended for a common pool within the license.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Whether the product is relevant for usage in the current context.")]
        public bool IsRelevant { get; set; }
    }

    /// <summary>
    /// Basic subscription record; KnownType lets a LicenseExtended be deserialized where a License
    /// is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicenseExtended))]
    public class License
    {
        /// <summary>
        /// PublicId of the License.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Public subscription ID.")]
        public string PublicId { get; set; }

        /// <summary>
        /// Expiration date for LicensePool that has been created from Activation Key.
        /// Filled for version 3.1 and higher when version 3.1 and higher client sends "AllResources" dictionary argument in "ActivateLicensekey".
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription expiration date.")]
        public DateTime? Expires { get; set; }

        /// <summary>
        /// License program.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription program. Possible values: 0 - full, 1 - trial, 2 - not for resale.")]
        public LicenseProgram Program { get; set; }
    }

    /// <summary>
    /// Used when <c>ReturnDetail</c> is <c>true</c> in <c>BusinessAccount</c> call <c>ActivateLicenseKey</c>.
    /// </summary>
    [DataContract]
    public class LicenseExtended : License
    {
        /// <summary>
        /// Container type.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Type of the subscription container. Possible values: 0 - product, 1 - bundle, 2 - service, 3 - package.")]
        public LicenseContainerType ContainerType { get; set; }

        /// <summary>
        /// Unit type.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Unit types that the subscription contains. Possible values: 0 - none, 1 - users, 2 - OTP SMS credits, 3 - both.")]
        public LicenseUnitType UnitType { get; set; }

        /// <summary>
        /// License name for display in UI.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Display name of the subscription.")]
        public string Name { get; set; }

        /// <summary>
        /// License owner name together with Company and/or Site in parentheses if exists.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription owner information - name and contact.")]
        public string Owner { get; set; }

        /// <summary>
        /// Whether the license is expired now.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Whether the subscription is expired or not.")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// Resources for primary and secondary.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Units the subscription contains.")]
        public List<LicenseItem> LicenseItems { get; set; }
    }

    /// <summary>
    /// Path item of an account LicensePool.
    /// </summary>
    [DataContract]
    public class PathItem
    {
        /// <summary>
        /// Path item type.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Path type. Possible values: 0 - implicit (for a LicensePool created as wrapper for Subscription from activation key; in that case it is the only item), 1 - account, 2 - company, 3 - site, 4 - MSP company, 5 - MSP customer, 6 - Security Admin.")]
        public ItemType Type { get; set; }

        /// <summary>
        /// Path item display name.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Path name to display to user.")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The numeric values are exchanged in the contract, so members must not be reordered;
        /// Implicit is the only item for a pool wrapping a key-based subscription.
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// LicensePool where the license came from activation key.
            /// </summary>
            Implicit = 0,
            Account,
            Company,
            Site,
            MspCompany,
            MspCustomer,
            SecurityAdmin
        }
    }

    /// <summary>
    /// License related methods return account info which consists of pool(s) which consists of license(s).
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicensePool))]
    [KnownType(typeof(LicensePoolExtended))]
    public abstract class LicensePoolBase
    {
        /// <summary>
        /// Just the ID.
        /// </summary>
        [DataMember]
        public string ID { get; set; }

        /// <summary>
        /// List of items determining where is the pool in account.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Path to describe the subscription pool to user.")]
        public List<PathItem> Path { get; set; }
    }

    /// <summary>
    /// This is returned when ReturnDetail = False. All needed information (e.g. Expires) is wrapped in License item.
    /// </summary>
    [DataContract]
    public class LicensePool : LicensePoolBase
    {
        /// <summary>
        /// List of licenses.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscriptions that the subscription pool contains.")]
        public List<License> Licenses { get; set; }
    }

    /// <summary>
    /// This is returned when ReturnDetail = True.
    /// </summary>
    [DataContract]
    public class LicensePoolExtended : LicensePoolBase
    {
        /// <summary>
        /// List of licenses with extended information.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscriptions with extended information that the subscription pool contains.")]
        public List<LicenseExtended> Licenses { get; set; }
    }

    /// <summary>
    /// Activation response model. Only success type response can lead to proper producing of license identity.
    /// </summary>
    [DataContract]
    public class ActivateResponse
    {
        /// <summary>
        /// The values are part of the contract; only Success should lead to a license identity.
        /// </summary>
        public enum Types
        {
            Success = 0, // Activation was successful.
            RegistrationNeeded = 1, // Activation key activation requiring registration with registration attributes set.
            Error = 2 // Failure. Error part specifies the exact error.
        }
        
        /// <summary>
        /// Type of the response.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Type of the response. Possible values: 0 - success, 1 - regisration needed (RegistrationAttributes need to be filled for a given Activation key), 2 - error.")]
        public Types Type { get; set; }

        /// <summary>
        /// Error. Filled in case of Type = Error.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Error description if the response type is 2 - error.")]
        public string Error { get; set; }

        /// <summary>
        /// Registration attributes. Filled in case of Type = RegistrationNeeded.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Registration attributes that need to be filled for the Activation key activation to proceed if the response type is 1 - registration needed.")]
        public List<RegistrationAttribute> RegistrationAttributes { get; set; }

        /// <summary>
        /// Filled in case of Business Account.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Subscription pools contained in a Business Account when using this type of activation.")]
        public List<LicensePoolExtended> LicensePools { get; set; }
    }

    /// <summary>
    /// Response base.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DeactivateResponse))]
    [KnownType(typeof(ResourcesResponse))]
    [KnownType(typeof(NotifyOnUpgradeResponse))]
    public abstract class ResponseBase
    {
        /// <summary>
        /// Shared by the deactivate, resources and upgrade-notification responses; Error is 1.
        /// </summary>
        public enum Types
        {
            Success = 0, // Success.
            Error // Failure. Error part specifies the exact error.
        }
        /// <summary>
        /// Type of the response.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Type of the response. Possible values: 0 - success, 1 - error.")]
        public Types Type { get; set; }

        /// <summary>
        /// Error. Set with type = Error.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Error description if the response type is 1 - error.")]
        public string Error { get; set; }
    }

    /// <summary>
    /// Carries only Type and Error.
    /// </summary>
    [DataContract]
    public class DeactivateResponse : ResponseBase
    {
    }

    /// <summary>
    /// Unit counts returned after taking or releasing units.
    /// </summary>
    [DataContract]
    public class ResourcesResponse : ResponseBase
    {
        /// <summary>
        /// Already consumed.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Already consumed resources.")]
        public uint Consumed { get; set; }

        /// <summary>
        /// Free units available.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Free resources available.")]
        public uint Free { get; set; }

        /// <summary>
        /// Total.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Total amount of the resources.")]
        public uint Total { get; set; }

        /// <summary>
        /// Units available for offline activation.
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Resources available for offline activation.")]
        public uint Offline { get; set; }
    }

    /// <summary>
    /// Carries only Type and Error.
    /// </summary>
    [DataContract]
    public class NotifyOnUpgradeResponse : ResponseBase
    {
    }
}
