/*
 * Reads and writes the core configuration through an ISettingsProvider, where each setting is a
 * string stored under a scope and a key. Each public getter turns one raw string into a typed
 * value with a converter that supplies defaults. GetAllSettings and GetSpecificSettings fetch the
 * whole scope-to-key map once and pass it to the getters, so every value comes from the same
 * snapshot. Set checks the incoming CoreSettings, queues one write per non-null field and runs the
 * writes only after every check has passed. Each write goes through SetCoreSetting, which records
 * old and new values in the audit log after FixValueForLog has masked their passwords.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using WELVALIA.Core.Reporting;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Whitelist;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.SettingsAccess
{
    /// <summary>
    /// Keeps no setting values of its own; each getter reads either the provider or a map the
    /// caller passes in.
    /// </summary>
    public class CoreSettingsAccess
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Optional; when null, Set stores the reports settings without notifying anything else.
        /// </summary>
        private readonly IReportEvents _reportEvents;
        /// <summary>
        /// Guards the read, append and write of the default user config history, so two Set calls
        /// on this instance cannot both read the same history and drop each other's item.
        /// </summary>
        private readonly object defaultUserConfigLock = new object();

        public CoreSettingsAccess(ISettingsProvider settingsProvider, IReportEvents reportEvents = null)
        {
            _settingsProvider = settingsProvider;
            _reportEvents = reportEvents;
        }

        /// <summary>
        /// Builds the whole result from one provider read instead of one call per setting. With
        /// securePasswords true the ElasticSearch password comes back blank; with false it comes
        /// back decrypted.
        /// </summary>
        public WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings GetAllSettings(bool securePasswords = true)
        {
            var result = new WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings();
            IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = _settingsProvider.GetAllCoreSettings();

            result.MobileAppTokenName = GetMobileAppTokenName(settings);
            result.MobileNumberAttribute = GetMobileNumberAttribute(settings);
            result.EmailAttribute = GetEmailAttribute(settings);
            result.DisplaynameAttribute = GetDisplaynameAttribute(settings);
            result.MobileAppPinEnforced = GetMobileAppPinEnforced(settings);
            result.MobileAppBiometricsAllowed = GetMobileAppBiometricsAllowed(settings);
            result.MobileAppIpConfirmationEnforced = GetMobileAppIpConfirmationEnforced(settings);
            result.WhitelistEnabled = GetWhitelistEnabled(settings);
            result.WhitelistIpList = GetWhitelistIpList(settings);
            result.PerComponentTypeWhitelistEnabled = GetPerComponentTypeWhitelistEnabled(settings);
            result.Delivery = GetDelivery(settings);
            result.ApiEnabled = GetApiEnabled(settings);
            result.HardTokensEnabled = GetHardTokensEnabled(settings);
            result.SelfEnrollmentEnabled = GetSelfEnrollmentEnabled(settings);
            result.DefaultUserConfig = GetDefaultUserConfig(settings);
            result.JwtKey = GetJwtKey(settings);
            result.Reports = GetReports(securePasswords, settings);
            result.FIDO = GetFIDO(settings);
            result.Notifications = GetNotifications(settings);
            result.Smtp = GetSmtp(settings);
            return result;
        }

        /// <summary>
        /// Fills only the named properties and leaves the others at their defaults in the new
        /// CoreSettings. Each name must match both a public getter called "Get" plus the name and a
        /// CoreSettings property of the same name, compared case-sensitively. For example "Smtp"
        /// calls GetSmtp(settings) and stores its result in result.Smtp.
        /// </summary>
        public WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings GetSpecificSettings(List<string> settingsToGet,
            bool securePasswords = true)
        {
            var result = new WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings();
            IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = _settingsProvider.GetAllCoreSettings();
            Type type = this.GetType();
            string reports = "Reports";

            foreach (string setting in settingsToGet)
            {
                Logger.Trace("GetSpecificSettings - " + setting);
                MethodInfo method = type.GetMethod("Get" + setting);
                // GetReports is the only getter that takes securePasswords ahead of the map, so it
                // needs its own argument array; every other getter takes the map alone.
                var args = setting == reports // specific signature for Reports Method
                    ? new object[] {securePasswords, settings}
                    : new object[] {settings};
                object getMethodValue = method.Invoke(this, args);
                result.GetType().GetProperty(setting).SetValue(result, getMethodValue);
            }
            return result;
        }


        /// <summary>
        /// Falls back to "Your Company" when the stored name is missing or empty, so the converter
        /// never returns null and GetCoreSetting never throws for this key.
        /// </summary>
        public string GetMobileAppTokenName(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "mobile_app_token_name", value =>
                !String.IsNullOrEmpty(value)
                    ? value
                    : "Your Company", settings);
        }


        /// <summary>
        /// This getter and the two below share one pattern: a missing or empty value becomes a
        /// fixed attribute name, "mobile", "mail" or "displayName".
        /// </summary>
        public string GetMobileNumberAttribute(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "mobile_number_attribute", value =>
                !String.IsNullOrEmpty(value) ? value : "mobile", settings);
        }

        public string GetEmailAttribute(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "email_attribute", value =>
                !String.IsNullOrEmpty(value) ? value : "mail", settings);
        }

        public string GetDisplaynameAttribute(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "displayname_attribute", value =>
                !String.IsNullOrEmpty(value) ? value : "displayName", settings);
        }

        /// <summary>
        /// bool.TryParse accepts "True" or "false" in any letter case, which matches what Set
        /// writes through ToString(). Anything else, a missing value included, reads as false.
        /// </summary>
        public bool? GetMobileAppPinEnforced(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "mobile_app_pin_enforced",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        /// <summary>
        /// Unlike the other mobile-app flags, a missing or unparsable value defaults to true, so
        /// biometrics stay allowed until a stored "False" turns them off.
        /// </summary>
        public bool? GetMobileAppBiometricsAllowed(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "mobile_app_biometrics_allowed",
                value => bool.TryParse(value, out bool result) ? result : true, settings);
        }

        public bool? GetMobileAppIpConfirmationEnforced(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "mobile_app_ip_confirmation_enforced",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        /// <summary>
        /// The key is "whitelist_enabled_list", and Set writes the same key, so a rename has to
        /// change both places together.
        /// </summary>
        public bool? GetWhitelistEnabled(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "whitelist_enabled_list",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        /// <summary>
        /// Returns the raw list text without parsing it; the list is parsed only in Set, as a check
        /// before storing.
        /// </summary>
        public string GetWhitelistIpList(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting<string>(SettingsScope.Core.GetStringValue(), "whitelist_ip_list",
                value => !String.IsNullOrEmpty(value) ? value : "", settings);
        }

        /// <summary>
        /// The zeroed counters are set on the object built before parsing, so they survive only
        /// when deserialization throws. A successful parse replaces the whole object, and after it
        /// only enabled, emailTarget and enabledTypes are filled in.
        /// </summary>
        public WELVALIA.Services.Interfaces.ApiDTOs.NotificationSettings GetNotifications(IReadOnlyDictionary<string,
            IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "notifications",
                value =>
                {
                    NotificationSettings result = new NotificationSettings();
                    result.throttling = 0;
                    result.licenseState = 0;
                    result.licenseRandom = 0;

                    try
                    {
                        result = JsonConvert.DeserializeObject<NotificationSettings>(value);
                    }
                    catch (Exception)
                    {
                    }

                    // Missing JSON fields come back null, so enabled becomes false, emailTarget an
                    // empty string and enabledTypes an empty list.
                    if (!result.enabled.HasValue)
                    {
                        result.enabled = false;
                    }

                    if (result.emailTarget == null)
                    {
                        result.emailTarget = string.Empty;
                    }

                    if (result.enabledTypes == null)
                    {
                        result.enabledTypes = new List<string>();
                    }

                    return result;
                }, settings);
        }

        /// <summary>
        /// Port 465 with SslOnConnect applies only when deserialization throws, because a
        /// successful parse replaces the object. On either path the four string fields are then
        /// turned from null into empty strings.
        /// </summary>
        public WELVALIA.Services.Interfaces.ApiDTOs.SMTPSettings GetSmtp(IReadOnlyDictionary<string,
            IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "smtp",
                value =>
                {
                    SMTPSettings result =
                        new SMTPSettings()
                        {
                            Port = 465,
                            SslTls = SmtpSecurity.SslOnConnect,
                        };

                    try
                    {
                        result = JsonConvert.DeserializeObject<SMTPSettings>(value);
                    }
                    catch (Exception)
                    {
                    }


                    if (result.Login == null)
                    {
                        result.Login = string.Empty;
                    }

                    if (result.Password == null)
                    {
                        result.Password = string.Empty;
                    }

                    if (result.Sender == null)
                    {
                        result.Sender = string.Empty;
                    }

                    if (result.Smtp == null)
                    {
                        result.Smtp = string.Empty;
                    }

                    return result;
                }, settings);
        }

        public bool? GetPerComponentTypeWhitelistEnabled(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "per_component_type_whitelist_enabled",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        public DeliverySettings GetDelivery(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "delivery",
                value =>
                {
                    DeliverySettings result = new DeliverySettings();
                    try
                    {
                        // After a successful parse, any unset delivery types fall back to BySolverenServers and
                        // null strings and maps are filled in below.
                        result = JsonConvert.DeserializeObject<DeliverySettings>(value);
                    }
                    catch (Exception)
                    {
                    }

                    if (!result.Provisioning.HasValue)
                    {
                        result.Provisioning = DeliveryType.BySolverenServers;
                    }

                    if (!result.SendingOTP.HasValue)
                    {
                        result.SendingOTP = DeliveryType.BySolverenServers;
                    }

                    if (result.ProvisioningCustomApp == null)
                    {
                        result.ProvisioningCustomApp = "";
                    }

                    if (result.OtpCustomApp == null)
                    {
                        result.OtpCustomApp = "";
                    }

                    // An empty map instead of null lets callers look up attribute names without a
                    // null check.
                    if (result.AttributeNameMap == null)
                    {
                        result.AttributeNameMap = new Dictionary<string, string>();
                    }

                    return result;
                }, settings);
        }

        /// <summary>
        /// Reads from the AuthApi scope instead of Core, so the same key stored under Core is not
        /// seen here; Set also writes this key to AuthApi.
        /// </summary>
        public bool GetApiEnabled(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.AuthApi.GetStringValue(), "api_enabled",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        /// <summary>
        /// Stored under the HardTokens scope, and defaults to true when missing or unparsable.
        /// </summary>
        public bool GetHardTokensEnabled(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.HardTokens.GetStringValue(), "hard_tokens_enabled",
                value => bool.TryParse(value, out bool result) ? result : true, settings);
        }

        public bool GetSelfEnrollmentEnabled(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "self_enrollment_enabled",
                value => bool.TryParse(value, out bool result) ? result : false, settings);
        }

        /// <summary>
        /// The stored value is a history of configs, each with a ValidFrom time. Set appends each
        /// new config at the end, so the last item is the current one. When the history has no
        /// items, a new DefaultUserConfig is returned.
        /// </summary>
        public DefaultUserConfig GetDefaultUserConfig(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            var defaultUserConfigHistory = GetCoreSetting(SettingsScope.Core.GetStringValue(),
                "default_user_config",
                value =>
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<DefaultUserConfigWithHistorySerialzable>(value);
                    }
                    catch (Exception)
                    {
                        return new DefaultUserConfigWithHistorySerialzable();
                    }
                }, settings);
            if (defaultUserConfigHistory.Items.Count > 0)
            {
                return defaultUserConfigHistory.Items.Last().DefaultUserConfig;
            }
            else
            {
                return new DefaultUserConfig();
            }
        }

        /// <summary>
        /// Kept and returned as plain text. Set writes it with audit logging turned off, so neither
        /// the old nor the new key enters the audit detail.
        /// </summary>
        public string GetJwtKey(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "jwt_key",
                value => !string.IsNullOrEmpty(value) ? value : string.Empty, settings);
        }

        /// <summary>
        /// securePasswords decides what the ElasticSearch password becomes: true blanks it for
        /// display, false decrypts the stored ciphertext. An empty stored password stays empty
        /// either way, since only non-empty values go to decryption.
        /// </summary>
        public ReportsSettings GetReports(bool securePasswords,
            IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "reports",
                value =>
                {
                    ReportsSettings result = new ReportsSettings();
                    try
                    {
                        result = JsonConvert.DeserializeObject<ReportsSettings>(value);
                    }
                    catch (Exception)
                    {
                    }

                    // A missing ElasticSearch section becomes a new default object, so callers
                    // such as Set can read ElasticSearch.Password without null-checking the
                    // section.
                    if (result.ElasticSearch == null)
                    {
                        result.ElasticSearch = new ElasticSearchSettings();
                    }
                    else
                    {
                        if (result.ElasticSearch.Address == null)
                        {
                            result.ElasticSearch.Address = "";
                        }

                        if (result.ElasticSearch.Username == null)
                        {
                            result.ElasticSearch.Username = "";
                        }

                        if (result.ElasticSearch.Password != null)
                        {
                            if (securePasswords)
                            {
                                result.ElasticSearch.Password = string.Empty;
                            }
                            else if (result.ElasticSearch.Password != string.Empty)
                            {
                                result.ElasticSearch.Password =
                                    CryptoHelper.DecryptStringFromStringWithIV_Aes(result.ElasticSearch.Password);
                            }
                        }
                    }

                    return result;
                }, settings);
        }

        /// <summary>
        /// Missing FIDO options fall back to fixed strings: attestation "none", user verification
        /// "preferred" and an empty authenticator attachment.
        /// </summary>
        public FIDOSettings GetFIDO(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "fido",
                value =>
                {
                    FIDOSettings result = new FIDOSettings();

                    try
                    {
                        result = JsonConvert.DeserializeObject<FIDOSettings>(value);
                    }
                    catch (Exception)
                    {
                    }

                    if (result.Attestation == null)
                    {
                        result.Attestation = "none";
                    }

                    if (result.UserVerification == null)
                    {
                        result.UserVerification = "preferred";
                    }

                    if (result.AuthenticatorAttachment == null)
                    {
                        result.AuthenticatorAttachment = "";
                    }

                    return result;
                }, settings);
        }

        /// <summary>
        /// A null field, or a nullable bool without a value, leaves that setting unchanged; each
        /// other field adds one deferred write. The checks on attributes, the IP list and delivery
        /// throw before the loop at the end runs, so a rejected request writes nothing.
        /// attributeValidator comes from the caller and decides which attribute names are accepted.
        /// </summary>
        public void Set(WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings settings, Func<string, bool> attributeValidator)
        {
            // Writes are collected here and run in the order added, only after every check below
            // has passed.
            List<Action> setOperations = new List<Action>();

            if (settings.MobileAppTokenName != null)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "mobile_app_token_name", settings.MobileAppTokenName, value => value, true));
            }

            if (settings.MobileNumberAttribute != null)
            {
                // A false from the caller's validator throws at once, before this or any other
                // setting is written.
                if (!attributeValidator(settings.MobileNumberAttribute))
                {
                    throw new WelvaliaException("invalid mobile number attribute");
                }

                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "mobile_number_attribute", settings.MobileNumberAttribute, value => value, true));
            }

            if (settings.EmailAttribute != null)
            {
                if (!attributeValidator(settings.EmailAttribute))
                {
                    throw new WelvaliaException("invalid email attribute");
                }

                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "email_attribute", settings.EmailAttribute, value => value, true));
            }

            if (settings.DisplaynameAttribute != null)
            {
                if (!attributeValidator(settings.DisplaynameAttribute))
                {
                    throw new WelvaliaException("invalid displayname attribute");
                }

                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "displayname_attribute", settings.DisplaynameAttribute, value => value, true));
            }

            if (settings.MobileAppPinEnforced.HasValue)
            {
                // Booleans are stored as "True" or "False" through ToString(), and the getters
                // read these back with bool.TryParse.
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "mobile_app_pin_enforced", settings.MobileAppPinEnforced, value => value.ToString(), true));
            }

            if (settings.MobileAppBiometricsAllowed.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "mobile_app_biometrics_allowed", settings.MobileAppBiometricsAllowed, value => value.ToString(),
                    true));
            }

            if (settings.MobileAppIpConfirmationEnforced.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "mobile_app_ip_confirmation_enforced", settings.MobileAppIpConfirmationEnforced,
                    value => value.ToString(), true));
            }


            if (settings.Notifications != null)
            {
                // Notification, SMTP, delivery and FIDO settings are each stored as one JSON
                // document, so a write replaces every field of that section, not only the changed
                // ones.
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "notifications", settings.Notifications,
                    value => JsonConvert.SerializeObject(value), true));
            }

            if (settings.Smtp != null)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "smtp", settings.Smtp,
                    value => JsonConvert.SerializeObject(value), true));
            }

            if (settings.WhitelistEnabled.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "whitelist_enabled_list", settings.WhitelistEnabled, value => value.ToString(), true));
            }

            if (settings.WhitelistIpList != null)
            {
                try
                {
                    // Parsed only as a check: the result is discarded and the original text is
                    // stored unchanged. The parser's message is kept after the "invalid IP list: "
                    // prefix.
                    new Whitelist().ParseFrom(settings.WhitelistIpList);
                }
                catch (WelvaliaException e)
                {
                    throw new WelvaliaException("invalid IP list: " + e.Message);
                }

                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "whitelist_ip_list", settings.WhitelistIpList,
                    value => value, true));
            }

            if (settings.PerComponentTypeWhitelistEnabled.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "per_component_type_whitelist_enabled", settings.PerComponentTypeWhitelistEnabled,
                    value => value.ToString(), true));
            }

            if (settings.Delivery != null)
            {
                // Delivery settings with AuthorizedCommand false are rejected outright, and
                // nothing from this call is written.
                if (!settings.Delivery.AuthorizedCommand)
                {
                    throw new WelvaliaException("The new ALRILIX versions support only DeliverySettings with authorized commands. Please set AuthorizedCommand to true and if needed, authorize the command on the target computers according to instructions in Web Console.");
                }
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "delivery", settings.Delivery,
                    value => JsonConvert.SerializeObject(value), true));
            }

            if (settings.ApiEnabled.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.AuthApi.GetStringValue(), "api_enabled",
                    settings.ApiEnabled, value => value.ToString(), true));
            }

            if (settings.HardTokensEnabled.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.HardTokens.GetStringValue(), "hard_tokens_enabled",
                    settings.HardTokensEnabled, value => value.ToString(), true));
            }

            if (settings.SelfEnrollmentEnabled.HasValue)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(),
                    "self_enrollment_enabled", settings.SelfEnrollmentEnabled, value => value.ToString(), true));
            }

            if (settings.DefaultUserConfig != null)
            {
                // The lock covers the read, the append and the write together, so another Set on
                // this instance cannot run between them and lose an item.
                setOperations.Add(() =>
                {
                    lock (defaultUserConfigLock)
                    {
                        var defaultUserConfig = GetDefaultUserConfigHistory();
                        // Each update appends instead of replacing, so the stored history grows by
                        // one item per call, stamped with the current UTC time.
                        defaultUserConfig.Items.Add(new DefaultUserConfigWithHistorySerialzable.Item()
                        {
                            DefaultUserConfig = settings.DefaultUserConfig,
                            ValidFrom = DateTime.UtcNow
                        });
                        // settings.DefaultUserConfig is passed only for SetCoreSetting's null
                        // check; the converter ignores it and serializes the whole history.
                        SetCoreSetting(SettingsScope.Core.GetStringValue(), "default_user_config",
                            settings.DefaultUserConfig,
                            value => JsonConvert.SerializeObject(defaultUserConfig), true);
                    }
                });
            }

            if (settings.JwtKey != null)
            {
                // Passing false skips the audit log for the JWT key.
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "jwt_key", settings.JwtKey,
                    value => value, false));
            }

            if (settings.Reports != null)
            {
                setOperations.Add(() =>
                {
                    // A null ElasticSearch password in the request means "keep the current one":
                    // the stored password is read in decrypted form, copied in, then encrypted
                    // again below. An empty string instead clears it, since empty passwords are
                    // neither copied over nor encrypted.
                    if (settings.Reports.ElasticSearch != null && settings.Reports.ElasticSearch.Password == null)
                    {
                        ReportsSettings old = GetReports(securePasswords: false);
                        if (old?.ElasticSearch.Password != null)
                        {
                            settings.Reports.ElasticSearch.Password = old.ElasticSearch.Password;
                        }
                    }

                    SetCoreSetting(SettingsScope.Core.GetStringValue(), "reports", settings.Reports,
                        value =>
                        {
                            // Only non-empty passwords are encrypted. This changes the caller's
                            // settings.Reports object in place, so it holds the ciphertext after
                            // Set returns.
                            if (!string.IsNullOrEmpty(value.ElasticSearch?.Password))
                            {
                                value.ElasticSearch.Password =
                                    CryptoHelper.EncryptStringToStringWithIV_Aes(value.ElasticSearch.Password);
                            }

                            return JsonConvert.SerializeObject(value);
                        }, true);

                    // Runs after the reports write, so SetElasticClient(true) is called only once
                    // the new reports settings are in the store.
                    if (_reportEvents != null)
                    {
                        _reportEvents.SetElasticClient(true);
                    }
                });
            }

            if (settings.FIDO != null)
            {
                setOperations.Add(() => SetCoreSetting(SettingsScope.Core.GetStringValue(), "fido", settings.FIDO,
                    value => JsonConvert.SerializeObject(value), true));
            }

            // Runs the queued writes in the order they were added. Each write reads the provider's
            // current value for the audit log just before it writes.
            foreach (var setOperation in setOperations)
            {
                setOperation.Invoke();
            }
        }

        /// <summary>
        /// Returns the full stored history, not just its latest item, and Set appends to it. It
        /// passes no map, so it reads the provider directly instead of a snapshot.
        /// </summary>
        internal DefaultUserConfigWithHistorySerialzable GetDefaultUserConfigHistory()
        {
            return GetCoreSetting(SettingsScope.Core.GetStringValue(), "default_user_config",
                value =>
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<DefaultUserConfigWithHistorySerialzable>(value);
                    }
                    catch (Exception)
                    {
                        return new DefaultUserConfigWithHistorySerialzable();
                    }
                });
        }

        /// <summary>
        /// With no map it reads the single value from the provider; with a map it looks the value
        /// up there and does not call the provider. The converter must turn any input, including
        /// null for a missing key, into a non-null result, because a null result throws.
        /// </summary>
        private T GetCoreSetting<T>(string scope, string key, Func<string, T> converter,
            IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings = null)
        {
            string rawValue;
            if (settings == null)
            {
                rawValue = _settingsProvider.GetCoreSetting(scope, key);
            }
            else
            {
                rawValue = GetCoreSetting(settings, scope, key);
            }

            var value = converter(rawValue);
            if (value == null)
            {
                throw new Exception(
                    $"Incorrectly converted value for: {scope}, {key}");
            }

            return value;
        }

        /// <summary>
        /// Looks up the scope, then the key. A missing map, scope, group or key each yields null,
        /// which the caller's converter then turns into its default.
        /// </summary>
        private string GetCoreSetting(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> settings,
            string scope, string key)
        {
            if (settings == null)
            {
                return null;
            }

            if (settings.TryGetValue(scope, out var group))
            {
                if (group == null)
                {
                    return null;
                }
                if (group.TryGetValue(key, out var value))
                {
                    return value;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// A null value is skipped without writing, so nullable fields that Set passes as null are
        /// ignored. The old value is read before the write so the audit entry can show the change.
        /// FixValueForLog is handed to the audit detail so that the logged values can have their
        /// passwords masked.
        /// </summary>
        private void SetCoreSetting<T>(string scope, string key, T value, Func<T, string> converter,
            bool writeToAuditLog)
        {
            if (value == null)
            {
                return;
            }

            string convertedValue = converter(value);
            string logKey = key;
            string oldValue = _settingsProvider.GetCoreSetting(scope, key);
            _settingsProvider.SetCoreSetting(scope, key, convertedValue);

            if (!writeToAuditLog)
            {
                return;
            }

            DetailForAuditLog detailForAuditLog = new DetailForAuditLog();
            detailForAuditLog.Add(key, oldValue, convertedValue, x => FixValueForLog(scope, key, x));
            // The info log line and the audit event are written only when the detail reports
            // entries.
            if (detailForAuditLog.HasEntries())
            {
                Logger.Info("The core setting '{0}' successfully updated.", logKey);
                AuditLog.AuditEvent(AuditEvent.SetCoreSetting, logKey, EventLogEntryType.SuccessAudit, null,
                    AuditReason.NoReason, detailForAuditLog.CreateDetail(), null);
            }
        }

        /// <summary>
        /// Masks passwords inside the Core "reports" and "smtp" JSON before logging. For example,
        /// an smtp value holding "Password":"secret" is logged with "Password":"********". Other
        /// keys, empty values and JSON that fails to parse are returned unchanged.
        /// </summary>
        private static string FixValueForLog(string scope, string key, string value)
        {
            if (scope == SettingsScope.Core.GetStringValue())
            {
                if (key == "reports")
                {
                    ReportsSettings reportsSettings = null;
                    if (!String.IsNullOrEmpty(value))
                    {
                        try
                        {
                            reportsSettings = JsonConvert.DeserializeObject<ReportsSettings>(value);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (reportsSettings != null)
                    {
                        if (reportsSettings.ElasticSearch != null && !string.IsNullOrEmpty(reportsSettings.ElasticSearch.Password))
                        {
                            reportsSettings.ElasticSearch.Password = "********";
                        }

                        // The logged text is Newtonsoft's serialization of the parsed object, not
                        // the original stored string.
                        return JsonConvert.SerializeObject(reportsSettings);
                    }
                }

                if (key == "smtp")
                {
                    SMTPSettings smtpSettings = null;
                    if (!String.IsNullOrEmpty(value))
                    {
                        try
                        {
                            smtpSettings = JsonConvert.DeserializeObject<SMTPSettings>(value);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (smtpSettings != null)
                    {
                        if (!string.IsNullOrEmpty(smtpSettings.Password))
                        {
                            smtpSettings.Password = "********";
                        }

                        return JsonConvert.SerializeObject(smtpSettings);
                    }
                }
            }

            return value;
        }
    }
}
