/*
 * Data contracts for a user's two-factor profile, a user's realm, a user-and-realm pair and a
 * scoped key/value setting. UserProfile is filled through one constructor that takes flat values.
 * That constructor builds a fresh AuthenticationTypes from five enable flags and turns the
 * distinguished name into a readable OU path with DnToOu. UserRealm identifies a realm by Type and
 * Id, accepts implicit conversion from the richer realm types and defines value equality with a
 * matching hash. Setting pairs a key and value with a scope that is serialized under the name
 * Component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Transactions;
using System.Runtime.Serialization.Json;
using WELVALIA.Services.Interfaces.ApiDTOs;
using SwaggerWcf.Attributes;
using Swagger = SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class UserProfile
    {
        [DataMember]
        [Description("If the account (e.g. Active Directory account) is enabled. This information is not influenced by 2FA settings or state.")]
        public bool AccountEnabled { get; set; }
        [DataMember]
        [Description("If the 2FA logins are locked (because of too many failed attempts).")]
        public bool TwoFactorAuthLocked { get; set; }
        [DataMember]
        [Description("If the account (e.g. Active Directory account) is locked. This information is not influenced by 2FA settings or state.")]
        public bool AccountLocked { get; set; }
        [DataMember]
        [Description("If 2FA (at least one authentication type) is enabled for the user.")]
        public bool TwoFactorAuthEnabled { get; set; }
        [DataMember]
        [Description("Last failed 2FA authentication.")]
        public DateTime? LastFailedAuthentication { get; set; }
        [DataMember]
        [Description("Last successful 2FA authentication.")]
        public DateTime? LastSuccessfulAuthentication { get; set; }
        [DataMember]
        [Description("Total count of failed 2FA authentications.")]
        public long LifetimeFailures { get; set; }
        [DataMember]
        [Description("Total count of successful 2FA authentications.")]
        public long LifetimeSuccesses { get; set; }
        [DataMember]
        [Description("User's phone number. Is used to send provisioning and OTP messages.")]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// PhoneNumber is the number used for messages, while SyncPhoneNumber and
        /// AlrilixPhoneNumber keep the synchronized and manually entered sources apart. Email and
        /// Displayname follow the same three-way split.
        /// </summary>
        [DataMember]
        [Description("Synchronized phone number (received directly from AD or using user synchronization).")]
        public string SyncPhoneNumber { get; set; }
        [DataMember]
        [Description("Phone number manually entered to ALRILIX.")]
        public string AlrilixPhoneNumber { get; set; }
        [DataMember]
        [Description("User's email. Can be used to send provisioning and OTP messages.")]
        public string Email { get; set; }
        [DataMember]
        [Description("Synchronized email (received directly from AD or using user synchronization).")]
        public string SyncEmail { get; set; }
        [DataMember]
        [Description("Email manually entered to ALRILIX.")]
        public string AlrilixEmail { get; set; }
        [DataMember]
        [Description("User's display name. Displayed in user list, can be edited.")]
        public string Displayname { get; set; }
        [DataMember]
        [Description("Synchronized display name (received directly from AD or using user synchronization).")]
        public string SyncDisplayname { get; set; }
        [DataMember]
        [Description("Display name manually entered to ALRILIX.")]
        public string AlrilixDisplayname { get; set; }
        /// <summary>
        /// The constructor sets this to a new instance, and ToString reads its flags directly.
        /// </summary>
        [DataMember]
        [Description("Enabled authentication types for the user.")]
        public AuthenticationTypes AuthenticationTypes { get; set; }
        [DataMember]
        [Description("Serial number of currently assigned hard token.")]
        public string HardTokenSerialNumber { get; set; }
        [DataMember]
        [Description("Number of FIDO credentials that were registered.")]
        public int NumberOfFIDOCredentialsRegistered { get; set; }
        /// <summary>
        /// Counts failures since the last success, while LifetimeFailures keeps the running total.
        /// </summary>
        [DataMember]
        [Description("Unsuccessful 2FA authentication attempts. Is reset on successful 2FA authentication. The user is locked (TwoFactorAuthLocked) based on this.")]
        public long UnsuccessfulAttempts { get; set; }
        [DataMember]
        [Description("For domain users, use samAccountName.")]
        public string Name { get; set; }
        /// <summary>
        /// UserRealm_WithInfo converts implicitly to UserRealm, keeping only Type and Id.
        /// </summary>
        [DataMember]
        [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
        public UserRealm_WithInfo Realm { get; set; }
        [DataMember]
        [Description("If the user account is owned by ALRILIX. In AD mode, users from default domain are not owned by ALRILIX (they exist in Active Directory).")]
        public bool Owned { get; set; }
        [DataMember]
        [Description("If mobile application authentication types have been enabled, but the mobile application has not been sent yet.  Deprecated - use Warnings instead.")]
        public bool WaitingToSendApp { get; set; }
        [DataMember]
        [Description("If mobile application has been already sent.")]
        public bool AppSent { get; set; }
        [DataMember]
        [Description("If mobile application has been sent, but the user has not logged in using it yet. Deprecated - use Warnings instead.")]
        public bool WaitingToUseApp { get; set; }
        [DataMember]
        [Description("Warnings about user profile setup.")]
        public List<UserProfileWarning> Warnings { get; set; }
        [DataMember]
        [Description("Type mobile application token for new users. Possible values: 1 - HOTP, 2 - TOTP.")]
        public TokenTypes SoftTokenType { get; set; }
        [DataMember]
        [Description("Global profiles info used for warnings.")]
        public UserProfilesGlobalInfo GlobalInfo { get; set; }
        [DataMember]
        [Description("Registered origins for FIDO.")]
        public List<string> RegisteredOrigins { get; set; }
        /// <summary>
        /// Derived from the distinguished name by DnToOu rather than passed in directly.
        /// </summary>
        [DataMember]
        [Description("AD Organizational Units path.")]
        public string Ou { get; set; }
        [DataMember]
        [Description("Last components used by the user.")]
        public List<UsedComponent> UsedComponents { get; set; }

        /// <summary>
        /// The only constructor takes every member as a flat argument, in an order that differs
        /// from the property order; for example, the FIDO count comes before softTokenPushEnabled.
        /// Check each position against the parameter names when adding a field.
        /// DataContractSerializer creates instances without calling a constructor, so
        /// deserialization does not need a parameterless one.
        /// </summary>
        public UserProfile(bool accountEnabled, bool twoFactorAuthLocked, bool accountLocked, bool twoFactorAuthEnabled, DateTime? lastFailedAuthentication,
            DateTime? lastSuccessfulAuthentication, long lifetimeFailures, long lifetimeSuccesses, string phoneNumber, string email,
            string displayname, bool smsEnabled, bool softTokenEnabled, bool hardTokenEnabled, bool fidoEnabled, long unsuccessfulAttempts,
            string username, string hardTokenSerial, int NFIDORegistered, bool softTokenPushEnabled, UserRealm_WithInfo realm, bool owned,
            bool waitingToSendApp, bool appSent, bool waitingToUseApp, string syncPhoneNumber, string alrilixPhoneNumber, string syncEmail,
            string alrilixEmail, string syncDisplayname, string alrilixDisplayname, List<UserProfileWarning> warnings, TokenTypes softTokenType,
            UserProfilesGlobalInfo globalInfo, List<string> registeredOrigins, string distinguisName, List<UsedComponent> usedComponents)
        {
            AccountEnabled = accountEnabled;
            TwoFactorAuthLocked = twoFactorAuthLocked;
            AccountLocked = accountLocked;
            TwoFactorAuthEnabled = twoFactorAuthEnabled;
            LastFailedAuthentication = lastFailedAuthentication;
            LastSuccessfulAuthentication = lastSuccessfulAuthentication;
            LifetimeFailures = lifetimeFailures;
            LifetimeSuccesses = lifetimeSuccesses;
            PhoneNumber = phoneNumber;
            Email = email;
            Displayname = displayname;
            SyncPhoneNumber = syncPhoneNumber;
            AlrilixPhoneNumber = alrilixPhoneNumber;
            SyncEmail = syncEmail;
            AlrilixEmail = alrilixEmail;
            SyncDisplayname = syncDisplayname;
            AlrilixDisplayname = alrilixDisplayname;
            UnsuccessfulAttempts = unsuccessfulAttempts;
            Name = username;
            HardTokenSerialNumber = hardTokenSerial;
            NumberOfFIDOCredentialsRegistered = NFIDORegistered;
            Realm = realm;
            Owned = owned;
            WaitingToSendApp = waitingToSendApp;
            AppSent = appSent;
            WaitingToUseApp = waitingToUseApp;

            // The five flags are gathered into a new AuthenticationTypes whose unknown-type count
            // starts at zero, because this object was not deserialized.
            AuthenticationTypes = new AuthenticationTypes();
            AuthenticationTypes.Sms = smsEnabled;
            AuthenticationTypes.SoftTokens = softTokenEnabled;
            AuthenticationTypes.SoftTokensPush = softTokenPushEnabled;
            AuthenticationTypes.HardTokens = hardTokenEnabled;
            AuthenticationTypes.FIDO = fidoEnabled;
            Warnings = warnings;
            SoftTokenType = softTokenType;
            GlobalInfo = globalInfo;
            RegisteredOrigins = registeredOrigins;
            // Only the OU path is kept; the distinguished name itself is not stored.
            Ou = DnToOu(distinguisName);
            UsedComponents = usedComponents;
        }

        /// <summary>
        /// Collects the values of all OU= components, scanning backwards from the end of the
        /// distinguished name so that the outermost OU comes first, and joins them with a comma and
        /// a space. The OU= match ignores case. Null or empty input gives an empty string, and so
        /// does a name with no OU= component.
        /// </summary>
        internal string DnToOu(string dn)
        {
            if (string.IsNullOrEmpty(dn))
            {
                return string.Empty;
            }
            StringBuilder ouBuilder = new StringBuilder();
            int ouIndex = dn.LastIndexOf("OU=", StringComparison.InvariantCultureIgnoreCase);
            while (ouIndex != -1)
            {
                if (ouBuilder.Length > 0)
                {
                    ouBuilder.Append(", ");
                }
                // Keeps the start point for the next backward search just before this OU=, then
                // skips the three characters of OU= to reach the value.
                int nextLastIndex = ouIndex - 1;
                ouIndex = ouIndex + 3;
                int separationIndex = dn.IndexOf(',', ouIndex);
                // The last component has no trailing comma, so its value runs to the end of the
                // string.
                if (separationIndex == -1)
                {
                    separationIndex = dn.Length;
                }
                ouBuilder.Append(dn.Substring(ouIndex, separationIndex - ouIndex));
                // Example with CN=User1,OU=Sales,OU=Europe,DC=x: the first match is at 18 and
                // gives Europe up to the comma at 27. The next search from 17 finds OU= at 9 and
                // gives Sales, so the result is "Europe, Sales".
                ouIndex = dn.LastIndexOf("OU=", nextLastIndex, StringComparison.InvariantCultureIgnoreCase);
            }
            return ouBuilder.ToString();
        }

        /// <summary>
        /// Builds a multi-line log dump with one "- label: value" line per field, each ending with
        /// a space and CRLF. AuthenticationTypes, Warnings and RegisteredOrigins are dereferenced
        /// here, so they must be non-null when this is called. The Alrilix* fields are not printed.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("User Profile Object");
            sb.AppendFormat("- Name: {0} \r\n", Name);
            sb.AppendFormat("- Account Enabled: {0} \r\n", AccountEnabled);
            // TwoFactorAuthLocked is labeled as the WELVALIA lock and AccountLocked as the AD
            // lock.
            sb.AppendFormat("- WELVALIA Account Locked: {0} \r\n", TwoFactorAuthLocked);
            sb.AppendFormat("- AD Account Locked: {0} \r\n", AccountLocked);
            sb.AppendFormat("- Phone number: {0} \r\n", PhoneNumber);
            sb.AppendFormat("- Synchronized Phone number: {0} \r\n", SyncPhoneNumber);
            sb.AppendFormat("- Email: {0} \r\n", Email);
            sb.AppendFormat("- Synchronized Email: {0} \r\n", SyncEmail);
            sb.AppendFormat("- Display name: {0} \r\n", Displayname);
            sb.AppendFormat("- Synchronized Display name: {0} \r\n", SyncDisplayname);
            sb.AppendFormat("- Enabled SMS: {0} \r\n", AuthenticationTypes.Sms);
            sb.AppendFormat("- Enabled Soft Tokens: {0} \r\n", AuthenticationTypes.SoftTokens);
            sb.AppendFormat("- Enabled Soft Tokens push: {0} \r\n", AuthenticationTypes.SoftTokensPush);
            sb.AppendFormat("- Enabled Hard Tokens: {0} \r\n", AuthenticationTypes.HardTokens);
            sb.AppendFormat("- Enabled FIDO: {0} \r\n", AuthenticationTypes.FIDO);
            sb.AppendFormat("- Hard Token Serial: {0} \r\n", HardTokenSerialNumber);
            sb.AppendFormat("- FIDO Credentials Registered: {0} \r\n", NumberOfFIDOCredentialsRegistered);
            // Dates use the invariant culture so the text does not depend on the server locale,
            // and a missing date prints Never.
            sb.AppendFormat("- Last Failed Authentication: {0} \r\n", LastFailedAuthentication.HasValue ? LastFailedAuthentication.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "Never");
            sb.AppendFormat("- Last Successful Authentication: {0} \r\n", LastSuccessfulAuthentication.HasValue ? LastSuccessfulAuthentication.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "Never");
            sb.AppendFormat("- Lifetime Failures: {0} \r\n", LifetimeFailures);
            sb.AppendFormat("- Lifetime Successes: {0} \r\n", LifetimeSuccesses);
            sb.AppendFormat("- Realm: {0} \r\n", Realm);
            sb.AppendFormat("- Owned: {0} \r\n", Owned);
            sb.AppendFormat("- WaitingToSendApp: {0} \r\n", WaitingToSendApp);
            sb.AppendFormat("- AppSent: {0} \r\n", AppSent);
            sb.AppendFormat("- WaitingToUseApp: {0} \r\n", WaitingToUseApp);
            // Each warning is shown as Type/Scope, separated by commas.
            sb.AppendFormat("- Warnings: {0} \r\n", string.Join(", ", Warnings.Select(w => $"{w.Type}/{w.Scope}").ToArray()));
            sb.AppendFormat("- RegisteredOrigins: {0} \r\n", string.Join(", ", RegisteredOrigins.ToArray()));
            sb.AppendFormat("- OU: {0} \r\n", Ou);
            return sb.ToString();
        }
    }

    [DataContract]
    public class UserRealm
    {
        [DataMember]
        [Description("Specify \"system\" for ALRILIX internal realms (e.g. web console users). Otherwise specify \"auth\" or leave unspecified.")]
        public string Type { get; set; }
        [DataMember]
        [Description("E.g. GUID of domain or computer.")]
        public string Id { get; set; }

        /// <summary>
        /// Each of the three implicit conversions copies only Type and Id, so any extra data on the
        /// source realm is dropped. A null source yields null rather than an empty realm.
        /// </summary>
        public static implicit operator UserRealm(UserRealm_WithRegParams o)
        {
            if (o == null)
            {
                return null;
            }
            return new UserRealm()
            {
                Type = o.Type,
                Id = o.Id
            };
        }
        public static implicit operator UserRealm(UserRealm_WithAutoRegParams o)
        {
            if (o == null)
            {
                return null;
            }
            return new UserRealm()
            {
                Type = o.Type,
                Id = o.Id
            };
        }

        public static implicit operator UserRealm(UserRealm_WithInfo o)
        {
            if (o == null)
            {
                return null;
            }
            return new UserRealm()
            {
                Id = o.Id,
                Type = o.Type
            };
        }

        /// <summary>
        /// The as cast applies no implicit conversion, so an object that is not a UserRealm becomes
        /// null here and compares unequal to this non-null instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objAsUserRealm = obj as UserRealm;
            return this == objAsUserRealm;
        }

        /// <summary>
        /// Compares Type and Id with ordinal, case-sensitive string equality, where a null string
        /// equals only null. The null checks cast to object so that they compare references; using
        /// == on UserRealm there would call this operator again.
        /// </summary>
        public static bool operator ==(UserRealm a, UserRealm b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            if (!string.Equals(a.Type, b.Type))
            {
                return false;
            }
            if (!string.Equals(a.Id, b.Id))
            {
                return false;
            }
            return true;
        }

        public static bool operator !=(UserRealm a, UserRealm b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Hashes the same two members that equality compares, so equal realms hash alike, and a
        /// null member counts as 0. Example: Type and Id both null give (17*23+0)*23+0 = 8993.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + (Type?.GetHashCode() ?? 0);
            hash = hash * 23 + (Id?.GetHashCode() ?? 0);
            return hash;
        }

        public override string ToString()
        {
            return $"(Type = {Type}, Id = {Id})";
        }
    }

    /// <summary>
    /// Pairs a user name with its realm, using the same realm type as UserProfile.
    /// </summary>
    [DataContract]
    public class UserWithRealm
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public UserRealm_WithInfo Realm { get; set; }
    }

    [DataContract]
    public class Setting
    {
        /// <summary>
        /// Lets callers set the members one by one.
        /// </summary>
        public Setting()
        {
        }

        /// <summary>
        /// The argument order is scope, key, value, which differs from the declaration order of the
        /// properties.
        /// </summary>
        public Setting(string scope, string key, string value)
        {
            Scope = scope;
            Key = key;
            Value = value;
        }

        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Value { get; set; }
        /// <summary>
        /// Serialized under the name Component, so clients see Component while code uses Scope.
        /// </summary>
        [DataMember(Name = "Component")]
        public string Scope { get; set; }

        public override string ToString()
        {
            return $"Setting name: {Key} in Scope: {Scope} with value: {Value}";
        }
    }
}
