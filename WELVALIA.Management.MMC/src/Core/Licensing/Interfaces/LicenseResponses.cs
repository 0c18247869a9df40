using WELVALIA.Core.Licensing.Interfaces.StringEnums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVALIA.Core.Licensing.Interfaces
{
    #region Supporting Classes

    /// <summary>
    /// Related URLs for primary/secondary platform instances.
    /// </summary>
    [DataContract]
    public class UrlInfo
    {
        public UrlInfo()
        {
            // Every field starts as an empty string rather than null, so a UrlInfo built locally
            // can be concatenated into URLs without null checks.
            AdditionalArguments = "";
            ActivationLink = "";
            RenewLink = "";
            SupportLink = "";
            Username = "";
            DistGuid = "";
        }

        /// <summary>
        /// URL-encoded string that should be passed to any of the URLs as argument for them to render correctly.
        /// </summary>
        [DataMember]
        public string AdditionalArguments { get; set; }

        /// <summary>
        /// URL for subscription activation.
        /// </summary>
        [DataMember]
        public string ActivationLink { get; set; }

        /// <summary>
        /// URL that will lead the user to subscription renewal page.
        /// </summary>
        [DataMember]
        public string RenewLink { get; set; }

        /// <summary>
        /// URL that will lead the user to subscription support page.
        /// </summary>
        [DataMember]
        public string SupportLink { get; set; }

        /// <summary>
        /// URL that will lead the user to an overview page about his/her subscription.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// GUID of the product instance to pass to the URLs.
        /// </summary>
        [DataMember]
        public string DistGuid { get; set; }
    }

    /// <summary>
    /// Information that is displayed to user exactly as it is.
    /// </summary>
    [DataContract]
    public class DisplayInfo
    {
        public DisplayInfo()
        {
            // The defaults are an empty text, a Traditional model, an Inactive state and a hidden
            // description; these are the 0 values listed in the property descriptions.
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
        /// Subscription ID.
        /// </summary>
        [DataMember]
        public string LicenseId { get; set; }

        /// <summary>
        /// Subscription pool ID.
        /// </summary>
        [DataMember]
        public string LicensePoolId { get; set; }

        /// <summary>
        /// Username who activated the product.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// Company.
        /// </summary>
        [DataMember]
        public string Company { get; set; }

        /// <summary>
        /// Site.
        /// </summary>
        [DataMember]
        public string Site { get; set; }

        /// <summary>
        /// MSP company.
        /// </summary>
        [DataMember]
        public string MspCompany { get; set; }

        /// <summary>
        /// MSP customer.
        /// </summary>
        [DataMember]
        public string MspCustomer { get; set; }

        /// <summary>
        /// Subscription type. Possible values: 0 - traditional, 1 - freemium, 2 - subscription, 3 - msp.
        /// </summary>
        [DataMember]
        [Description("Subscription type. Possible values: 0 - traditional, 1 - freemium, 2 - subscription, 3 - msp.")]
        public LicenseModelType LicenseModelType { get; set; }

        /// <summary>
        /// Subscription state. Possible values: 0 - inactive, 1 - free or trial, 2 - productive, 3 - extended, 4 - expired, 5 - suspended, 6 - unsubscribed, 7 - canceled.
        /// </summary>
        [DataMember]
        [Description("Subscription state. Possible values: 0 - inactive, 1 - free or trial, 2 - productive, 3 - extended, 4 - expired, 5 - suspended, 6 - unsubscribed, 7 - canceled.")]
        public LicenseModelState LicenseModelState { get; set; }

        /// <summary>
        /// Subscription description. Possible values: 0 - hide, 1 - full, 2 - trial, 3 - not for resale, 4 - multiple subscriptions.
        /// </summary>
        [DataMember]
        [Description("Subscription description. Possible values: 0 - hide, 1 - full, 2 - trial, 3 - not for resale, 4 - multiple subscriptions.")]
        public LicenseDescription LicenseDescription { get; set; }
    }

    /// <summary>
    /// Information about client (platform) product instance.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ProductInstancePermissions))]
    public class ProductInstanceInfo
    {
        #region Auto-properties

        /// <summary>
        /// Subscription aggregate expiry date.
        /// </summary>
        [DataMember]
        [Description("Subscription(s) aggregate expiry date.")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Subscription consumption information.
        /// </summary>
        [DataMember]
        [Description("Subscription(s) consumption information.")]
        public LicenseResource Resource { get; set; }

        /// <summary>
        /// Subscription consumption by this product instance.
        /// </summary>
        [DataMember]
        [Description("Subscription(s) consumption by this product instance.")]
        public int ThisInstanceConsume { get; set; }

        /// <summary>
        /// Subscription related URLs to display to user in various situations.
        /// </summary>
        [DataMember]
        [Description("Subscription related URLs to display to user in various situations.")]
        public UrlInfo UrlInfo { get; set; }

        /// <summary>
        /// Name that can help user to find out particular product instance in list of all his product instances (e.g. in EBA).
        /// </summary>
        [DataMember]
        [Description("Name that can help user to find out particular product instance in list of all his product instances (e.g. in EBA).")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Various subscription information to display to user.
        /// </summary>
        [DataMember]
        [Description("Various subscription information to display to user.")]
        public DisplayInfo DisplayInfo { get; set; }

        /// <summary>
        /// Product features available in the current subscription state.
        /// </summary>
        [DataMember]
        [Description("Product features available in the current subscription state.")]
        public List<string> Features { get; set; }

        /// <summary>
        /// Whether the product instance was deactivated on the backend.
        /// </summary>
        [DataMember]
        [Description("Whether the product instance was deactivated on the backend.")]
        public bool Deactivated { get; set; }

        #endregion

        public override string ToString()
        {
            // Features.ConvertAll throws when Features is null, which can happen with a plain
            // ProductInstanceInfo that never had Features assigned. Only
            // ProductInstancePermissions.Clear guarantees a list.
            return String.Format("ExpiryDate: {0}; Resource: {1}; UrlInfo: {2}; DisplayInfo: {3}; Features: {4}, Deactivated: {5}",
                ExpiryDate, Resource, UrlInfo, DisplayInfo, String.Join(", ", Features.ConvertAll(f => f.ToString()).ToArray()), Deactivated);
        }
    }

    /// <summary>
    /// Detailed information about client (platform) product instance permissions containing all additional fields. Used only for primary product instance.
    /// </summary>
    [DataContract]
    public class ProductInstancePermissions : ProductInstanceInfo
    {
        public ProductInstancePermissions()
        {
            // Clear makes sure every reference member is non-null, which ToString depends on when
            // it reads Features.
            Clear();
        }

        public void Clear()
        {
            // PermissionsExpiration is reset only by Clear; Deactivate keeps it.
            PermissionsExpiration = null;
            ExpiryDate = null;
            UrlInfo = new UrlInfo();
            Resource = new LicenseResource();
            DisplayName = "";
            // This always assigns a new list, so Deactivate can call Features.Clear() afterwards
            // without checking for null.
            Features = new List<string>();
            DisplayInfo = new DisplayInfo();
            Deactivated = false;
            ThisInstanceConsume = 0;
        }

        /// <summary>
        /// Unlike Clear, Deactivate keeps UrlInfo, DisplayName, ThisInstanceConsume and
        /// PermissionsExpiration, so the links and name can still be shown for a deactivated
        /// instance.
        /// </summary>
        public void Deactivate()
        {
            ExpiryDate = null;
            Resource = new LicenseResource();
            // The existing list instance is emptied in place, so any code holding a reference to
            // it also sees it become empty.
            Features.Clear();
            DisplayInfo = new DisplayInfo();
            Deactivated = true;
        }

        /// <summary>
        /// Date until which the product instance and proxy cache can be used without contacting the backend.
        /// </summary>
        [DataMember]
        public DateTime? PermissionsExpiration { get; set; }
    }

    /// <summary>
    /// Detailed information about client (platform) which retrieved action result.
    /// </summary>
    [DataContract]
    public class LicenseInfo
    {
        /// <summary>
        /// If filled, reason why the subscription update did not succeed.
        /// </summary>
        [DataMember]
        [Description("If filled, reason why the subscription update did not succeed.")]
        public string Error { get; set; }

        /// <summary>
        /// Last update of the subscription state.
        /// </summary>
        [DataMember]
        [Description("Last update of the subscription state.")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Information about primary subscription(s).
        /// </summary>
        [DataMember]
        [Description("Information about primary subscription(s).")]
        public ProductInstanceInfo ProductInstance_Primary { get; set; }

        /// <summary>
        /// Information about secondary subscription(s).
        /// </summary>
        [DataMember]
        [Description("Information about secondary subscription(s).")]
        public ProductInstanceInfo ProductInstance_Secondary { get; set; }

        /// <summary>
        /// Application specific code.
        /// </summary>
        [DataMember]
        [Description("Application specific code.")]
        public uint ApplicationCode { get; set; }

        /// <summary>
        /// Application trace identifier for problem diagnostic purposes.
        /// </summary>
        [DataMember]
        [Description("Application trace identifier for problem diagnostic purposes.")]
        public string TraceID { get; set; }

        public override string ToString()
        {
            // Both null and empty Error print as "<empty>". A null nested ProductInstanceInfo is
            // printed as an empty string by String.Format.
            return String.Format("Error: {0}, ProductInstance_Primary: {1}, ProductInstance_Secondary: {2}, ApplicationCode: {3}, TraceID: {4}",
                !String.IsNullOrEmpty(Error) ? Error : "<empty>", ProductInstance_Primary, ProductInstance_Secondary, ApplicationCode, TraceID);
        }
    }

    /// <summary>
    /// Registration attribute needed for a specific Activation key.
    /// </summary>
    [DataContract]
    public class RegistrationAttribute
    {
        /// <summary>
        /// Id of registration attribute, which the activation requires from client app.
        /// </summary>
        [DataMember]
        [Description("Id of registration attribute, which the activation requires from client app.")]
        public string Key { get; set; }

        /// <summary>
        /// Display name of registration attribute.
        /// </summary>
        [DataMember]
        [Description("Display name of registration attribute.")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Display name of registration attribute for confirmation (when Confirmed is true).
        /// </summary>
        [DataMember]
        [Description("Display name of registration attribute for confirmation (when Confirmed is true).")]
        public string ConfirmDisplayName { get; set; }

        /// <summary>
        /// Input type of registration attribute (text - 0, textarea - 1, checkbox - 2, country - 3, meta - 4).
        /// </summary>
        [DataMember]
        [Description("Input type of registration attribute (text - 0, textarea - 1, checkbox - 2, country - 3, meta - 4).")]
        public RegAttrInputType InputType { get; set; }

        /// <summary>
        /// True if attribute is required.
        /// </summary>
        [DataMember]
        [Description("True if attribute is required.")]
        public bool Required { get; set; }

        /// <summary>
        /// Default value of registration attribute.
        /// </summary>
        [DataMember]
        [Description("Default value of registration attribute.")]
        public string Default { get; set; }

        /// <summary>
        /// Regular expression limiting possible values of registration attribute.
        /// </summary>
        [DataMember]
        [Description("Regular expression limiting possible values of registration attribute.")]
        public string Regex { get; set; }

        /// <summary>
        /// True if confirmation of provided value and validation on equality is required.
        /// </summary>
        [DataMember]
        [Description("True if confirmation of provided value and validation on equality is required.")]
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Units of selected subscription type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicenseItem))]
    public class LicenseResource
    {
        /// <summary>
        /// Already consumed units.
        /// </summary>
        [DataMember]
        [Description("Already consumed units.")]
        public uint Consumed { get; set; }

        /// <summary>
        /// Free units available.
        /// </summary>
        [DataMember]
        [Description("Free units available.")]
        public uint Free { get; set; }

        /// <summary>
        /// Total amount of units.
        /// </summary>
        [DataMember]
        [Description("Total amount of units.")]
        public uint Total { get; set; }

        /// <summary>
        /// Units available for offline activation.
        /// </summary>
        [DataMember]
        [Description("Units available for offline activation.")]
        public uint Offline { get; set; }
    }

    /// <summary>
    /// Units of specified product.
    /// </summary>
    [DataContract]
    public class LicenseItem : LicenseResource
    {
        /// <summary>
        /// Display name of the product that the subscription item contains units for.
        /// </summary>
        [DataMember]
        [Description("Display name of the product that the subscription item contains units for.")]
        public string Product { get; set; }

        /// <summary>
        /// Numeric code of the product that the subscription item contains units for.
        /// </summary>
        [DataMember]
        [Description("Numeric code of the product that the subscription item contains units for.")]
        public uint ProductCode { get; set; }

        /// <summary>
        /// Whether the product is relevant for usage in the current context.
        /// </summary>
        [DataMember]
        [Description("Whether the product is relevant for usage in the current context.")]
        public bool IsRelevant { get; set; }
    }

    /// <summary>
    /// Subscription detail.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicenseExtended))]
    public class License
    {
        /// <summary>
        /// Public subscription ID.
        /// </summary>
        [DataMember]
        [Description("Public subscription ID.")]
        public string PublicId { get; set; }

        /// <summary>
        /// Subscription expiration date.
        /// </summary>
        [DataMember]
        [Description("Subscription expiration date.")]
        public DateTime? Expires { get; set; }

        /// <summary>
        /// Subscription program. Possible values: 0 - full, 1 - trial, 2 - not for resale.
        /// </summary>
        [DataMember]
        [Description("Subscription program. Possible values: 0 - full, 1 - trial, 2 - not for resale.")]
        public LicenseProgram Program { get; set; }
    }

    /// <summary>
    /// Extended subscription detail.
    /// </summary>
    [DataContract]
    public class LicenseExtended : License
    {
        /// <summary>
        /// Type of the subscription container. Possible values: 0 - product, 1 - bundle, 2 - service, 3 - package.
        /// </summary>
        [DataMember]
        [Description("Type of the subscription container. Possible values: 0 - product, 1 - bundle, 2 - service, 3 - package.")]
        public LicenseContainerType ContainerType { get; set; }

        /// <summary>
        /// Unit types that the subscription contains. Possible values: 0 - none, 1 - users, 2 - OTP SMS credits, 3 - both.
        /// </summary>
        [DataMember]
        [Description("Unit types that the subscription contains. Possible values: 0 - none, 1 - users, 2 - OTP SMS credits, 3 - both.")]
        public LicenseUnitType UnitType { get; set; }

        /// <summary>
        /// Display name of the subscription.
        /// </summary>
        [DataMember]
        [Description("Display name of the subscription.")]
        public string Name { get; set; }

        /// <summary>
        /// Subscription owner information - name and contact.
        /// </summary>
        [DataMember]
        [Description("Subscription owner information - name and contact.")]
        public string Owner { get; set; }

        /// <summary>
        /// Whether the subscription is expired or not.
        /// </summary>
        [DataMember]
        [Description("Whether the subscription is expired or not.")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// Units the subscription contains.
        /// </summary>
        [DataMember]
        [Description("Units the subscription contains.")]
        public List<LicenseItem> LicenseItems { get; set; }
    }

    /// <summary>
    /// Item of path to subscription pool.
    /// </summary>
    [DataContract]
    public class PathItem
    {
        /// <summary>
        /// The numeric order of these members matches the 0–6 codes in the Type description, so new
        /// members must be appended at the end.
        /// </summary>
        public enum ItemType
        {
            Implicit,
            Account,
            Company,
            Site,
            MspCompany,
            MspCustomer,
            SecurityAdmin
        }

        /// <summary>
        /// Path type. Possible values: 0 - implicit (for a LicensePool created as wrapper for Subscription from activation key; in that case it is the only item), 1 - account, 2 - company, 3 - site, 4 - MSP company, 5 - MSP customer, 6 - Security Admin.
        /// </summary>
        [DataMember]
        [Description("Path type. Possible values: 0 - implicit (for a LicensePool created as wrapper for Subscription from activation key; in that case it is the only item), 1 - account, 2 - company, 3 - site, 4 - MSP company, 5 - MSP customer, 6 - Security Admin.")]
        public ItemType Type { get; set; }

        /// <summary>
        /// Path name to display to user.
        /// </summary>
        [DataMember]
        [Description("Path name to display to user.")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Subscription pool with information to be displayed to user
    /// </summary>
    [DataContract]
    [KnownType(typeof(LicensePool))]
    [KnownType(typeof(LicensePoolExtended))]
    public abstract class LicensePoolBase
    {
        /// <summary>
        /// ID is the only member without a Description attribute.
        /// </summary>
        [DataMember]
        public string ID { get; set; }

        /// <summary>
        /// Path to describe the subscription pool to user.
        /// </summary>
        [DataMember]
        [Description("Path to describe the subscription pool to user.")]
        public List<PathItem> Path { get; set; }
    }

    /// <summary>
    /// Subscription pool.
    /// </summary>
    [DataContract]
    public class LicensePool : LicensePoolBase
    {
        /// <summary>
        /// Subscriptions that the subscription pool contains.
        /// </summary>
        [DataMember]
        [Description("Subscriptions that the subscription pool contains.")]
        public List<License> Licenses { get; set; }
    }

    /// <summary>
    /// Subscription pool with extended license information.
    /// </summary>
    [DataContract]
    public class LicensePoolExtended : LicensePoolBase
    {
        /// <summary>
        /// Subscriptions with extended information that the subscription pool contains.
        /// </summary>
        [DataMember]
        [Description("Subscriptions with extended information that the subscription pool contains.")]
        public List<LicenseExtended> Licenses { get; set; }
    }

    #endregion

    #region Activation Responses

    /// <summary>
    /// One possible response for 'Activate' action.
    /// </summary>
    [DataContract]
    public class ActivateResponse
    {
        /// <summary>
        /// The numeric values 0–2 match the Type description, so the order must be kept.
        /// </summary>
        public enum Types
        {
            Success,
            RegistrationNeeded,
            Error
        }

        /// <summary>
        /// Type of the response. Possible values: 0 - success, 1 - regisration needed (RegistrationAttributes need to be filled for a given Activation key), 2 - error.
        /// </summary>
        [DataMember]
        [Description("Type of the response. Possible values: 0 - success, 1 - regisration needed (RegistrationAttributes need to be filled for a given Activation key), 2 - error.")]
        public Types Type { get; set; }

        /// <summary>
        /// Error description if the response type is 2 - error.
        /// </summary>
        [DataMember]
        [Description("Error description if the response type is 2 - error.")]
        public string Error { get; set; }

        /// <summary>
        /// Registration attributes that need to be filled for the Activation key activation to proceed if the response type is 1 - registration needed.
        /// </summary>
        [DataMember]
        [Description("Registration attributes that need to be filled for the Activation key activation to proceed if the response type is 1 - registration needed.")]
        public List<RegistrationAttribute> RegistrationAttributes { get; set; }

        /// <summary>
        /// Subscription pools contained in a Business Account when using this type of activation.
        /// </summary>
        [DataMember]
        [Description("Subscription pools contained in a Business Account when using this type of activation.")]
        public List<LicensePoolExtended> LicensePools { get; set; }
    }

    #endregion

    #region Non-activation Responses

    /// <summary>
    /// One possible response for all non-'Activate' actions.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DeactivateResponse))]
    [KnownType(typeof(ResourcesResponse))]
    [KnownType(typeof(NotifyOnUpgradeResponse))]
    public abstract class ResponseBase
    {
        /// <summary>
        /// Success must stay 0 and Error 1 to match the Type description.
        /// </summary>
        public enum Types
        {
            Success,
            Error
        }

        /// <summary>
        /// Type of the response. Possible values: 0 - success, 1 - error.
        /// </summary>
        [DataMember]
        [Description("Type of the response. Possible values: 0 - success, 1 - error.")]
        public Types Type { get; set; }

        /// <summary>
        /// Error description if the response type is 1 - error.
        /// </summary>
        [DataMember]
        [Description("Error description if the response type is 1 - error.")]
        public string Error { get; set; }
    }

    /// <summary>
    /// Response for 'Deactivate' action.
    /// </summary>
    [DataContract]
    public class DeactivateResponse : ResponseBase
    {
    }

    /// <summary>
    /// Response for 'Resources' action.
    /// </summary>
    [DataContract]
    public class ResourcesResponse : ResponseBase
    {
        /// <summary>
        /// Already consumed resources.
        /// </summary>
        [DataMember]
        [Description("Already consumed resources.")]
        public uint Consumed { get; set; }

        /// <summary>
        /// Free resources available.
        /// </summary>
        [DataMember]
        [Description("Free resources available.")]
        public uint Free { get; set; }

        /// <summary>
        /// Total amount of the resources.
        /// </summary>
        [DataMember]
        [Description("Total amount of the resources.")]
        public uint Total { get; set; }

        /// <summary>
        /// Resources available for offline activation.
        /// </summary>
        [DataMember]
        [Description("Resources available for offline activation.")]
        public uint Offline { get; set; }
    }

    /// <summary>
    /// Response for 'NotifyOnUpgrade' action.
    /// </summary>
    [DataContract]
    public class NotifyOnUpgradeResponse : ResponseBase
    {
    }

    #endregion
}
