using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Settings of the whole ALRILIX WS.
    /// </summary>
    [DataContract]
    public class CoreSettings
    {
        /// <summary>
        /// This name will be visible to the user in mobile application as the name of the token from this Authentication server.
        /// </summary>
        [DataMember, Description("This name will be visible to the user in mobile application as the name of the token from this Authentication server.")]
        public string MobileAppTokenName { get; set; }

        /// <summary>
        /// Active Directory attribute to be used to obtain user's mobile number (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.
        /// </summary>
        [DataMember, Description("Active Directory attribute to be used to obtain user's mobile number (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.")]
        public string MobileNumberAttribute { get; set; }

        /// <summary>
        /// Active Directory attribute to be used to obtain user's email (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.
        /// </summary>
        [DataMember, Description("Active Directory attribute to be used to obtain user's email (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.")]
        public string EmailAttribute { get; set; }

        /// <summary>
        /// Active Directory attribute to be used to obtain user's display name (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.
        /// </summary>
        [DataMember, Description("Active Directory attribute to be used to obtain user's display name (ldapDisplayName of the attribute). Used: when accessing users from default domain in AD mode, in realm synchronization with AD/LDAP.")]
        public string DisplaynameAttribute { get; set; }

        /// <summary>
        /// If mobile application should be configured to force the user to set up application PIN.
        /// </summary>
        [DataMember, Description("If mobile application should be configured to force the user to set up application PIN.")]
        public bool? MobileAppPinEnforced { get; set; }

        /// <summary>
        /// If mobile application should be configured to use biometrics in addition to PIN.
        /// </summary>
        [DataMember, Description("If mobile application should be configured to use biometrics in addition to PIN.")]
        public bool? MobileAppBiometricsAllowed { get; set; }
        
        /// <summary>
        /// If mobile application should be configured to force the user to additionally confirm each push approval from an unknown IP address.
        /// </summary>
        [DataMember, Description("If mobile application should be configured to force the user to additionally confirm each push approval from an unknown IP address.")]
        public bool? MobileAppIpConfirmationEnforced { get; set; }

        /// <summary>
        /// If global whitelisting (allowing logins without 2FA from specific IP addresses) should be enabled. 
        /// If this is enabled, additional needed settings are: global whitelisting for specific component types has to be enabled (SetComponentTypeSettings), WhitelistIpList has to be set.
        /// </summary>
        [DataMember, Description("If global whitelisting (allowing logins without 2FA from specific IP addresses) should be enabled. "
            + "If this is enabled, additional needed settings are: global whitelisting for specific component types has to be enabled (SetComponentTypeSettings), WhitelistIpList has to be set.")]
        public bool? WhitelistEnabled { get; set; }

        /// <summary>
        /// List of whitelisted IP addresses for global whitelisting. Can be delimited by newline, ; or ,.
        /// Can be IPv4 or IPv6. Subnets (10.2.1.0/24) and ranges (10.1.1.20-10.1.1.90) can be used.
        /// </summary>
        [DataMember, Description("List of whitelisted IP addresses for global whitelisting. Can be delimited by newline, ; or ,. "
             + "Can be IPv4 or IPv6. Subnets (10.2.1.0/24) and ranges (10.1.1.20-10.1.1.90) can be used.")]
        public string WhitelistIpList { get; set; }

        /// <summary>
        /// If whitelisting (allowing logins without 2FA from specific IP addresses) per component type should be enabled. 
        /// If this is enabled, additional needed settings are: whitelisting per component type for specific component types has to be enabled and IP list per component type for specific component types has to be set (SetComponentTypeSettings).
        /// </summary>
        [DataMember, Description("If whitelisting (allowing logins without 2FA from specific IP addresses) per component type should be enabled. "
            + "If this is enabled, additional needed settings are: whitelisting per component type for specific component types has to be enabled and IP list per component type for specific component types has to be set (SetComponentTypeSettings).")]
        public bool? PerComponentTypeWhitelistEnabled { get; set; }

        /// <summary>
        /// Options for message delivery. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings to get current values.
        /// </summary>
        [DataMember, Description("Options for message delivery. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings to get current values.")]
        public DeliverySettings Delivery { get; set; }

        /// <summary>
        /// If API credentials are globally enabled. This does not influence availability of Web console or API credentials for invited computers.
        /// </summary>
        [DataMember, Description("If API credentials are globally enabled. This does not influence availability of Web console or API credentials for invited computers.")]
        public bool? ApiEnabled { get; set; }

        /// <summary>
        /// If logging in using hard tokens is globally enabled. If disabled, users with hard tokens only will be able to log in only using MRK.
        /// </summary>
        [DataMember, Description("If logging in using hard tokens is globally enabled. If disabled, users with hard tokens only will be able to log in only using MRK.")]
        public bool? HardTokensEnabled { get; set; }

        /// <summary>
        /// If users can fill in missing data for authentication types enabled by the admin.
        /// </summary>
        [DataMember, Description("If users can fill in missing data for authentication types enabled by the admin.")]
        public bool? SelfEnrollmentEnabled { get; set; }

        /// <summary>
        /// Default configuration for new users. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings 
        /// to get current values.
        /// </summary>
        [DataMember, Description("Default configuration for new users. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings "
            + "to get current values.")]
        public DefaultUserConfig DefaultUserConfig { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so the DataContractSerializer neither writes nor reads it.
        /// It never travels through this contract and is not shown in Swagger. After
        /// deserialization it is always null; it is only set by code running in the same process.
        /// </summary>
        public string JwtKey { get; set; }

        /// <summary>
        /// Reports settings.
        /// </summary>
        [DataMember, Description("Reports settings.")]
        public ReportsSettings Reports { get; set; }
        /// <summary>
        /// FIDO settings.
        /// </summary>
        [DataMember, Description("FIDO settings.")]
        public FIDOSettings FIDO { get; set; }

        /// <summary>
        /// Notifications settings.
        /// </summary>
        [DataMember, Description("Notifications settings.")]
        public NotificationSettings Notifications { get; set; }

        /// <summary>
        /// SMTP server configuration. Used for sending notifications.
        /// </summary>
        [DataMember, Description("SMTP server configuration. Used for sending notifications.")]
        public SMTPSettings Smtp { get; set; }
    }
}
