/*
 * Each property reads or writes one key in the Core scope through the ISettingsAccessor given to
 * the constructor. Nothing is cached, so every getter asks the accessor again. Values are stored
 * as text: booleans through bool.ToString, the component number as decimal text, and Delivery as
 * Json.NET JSON. Getters turn missing or malformed values into defaults instead of throwing. Parse
 * failures are logged for the booleans and the number, but not for Delivery.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    /// <summary>
    /// Typed access to the Core scope settings, with fallbacks when a value is missing or invalid.
    /// </summary>
    public class CoreSettings
    {
        /// <summary>
        /// The scope's string value is computed once and shared by every instance.
        /// </summary>
        private static readonly string CoreScope = SettingsScope.Core.GetStringValue();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string MobileAppTokenNameKey = "mobile_app_token_name";
        private const string MobileAppPinEnforcedKey = "mobile_app_pin_enforced";
        private const string ActiveDirectoryAttributeForMobileNumberKey = "mobile_number_attribute";
        private const string DeliveryKey = "delivery";
        private const string WhitelistIPListKey = "whitelist_ip_list";
        private const string WhitelistEnabledKey = "whitelist_enabled_list";
        private const string WhitelistComponentsKey = "whitelist_component_list";

        public CoreSettings(ISettingsAccessor provider)
        {
            _provider = provider;
        }

        public string MobileAppTokenName
        {
            get
            {
                var s = GetSetting(MobileAppTokenNameKey);
                // A missing or empty value falls back to "Your Company".
                if (string.IsNullOrEmpty(s))
                {
                    s = "Your Company";
                }
                return s;
            }
            // Stored as given. Setting null or an empty string therefore reads back as "Your
            // Company".
            set { SetSetting(MobileAppTokenNameKey, value); }
        }


        public bool MobileAppPinEnforced
        {
            get
            {
                var s = GetSetting(MobileAppPinEnforcedKey);
                var result = false;
                // Null means unset and gives false; a value that will not parse is logged and also
                // gives false.
                if (s != null)
                {
                    try
                    {
                        // bool.Parse accepts "True" or "false" in any case, with surrounding
                        // whitespace. Text such as "1" or "yes" throws, so the getter logs it and
                        // returns false.
                        result = bool.Parse(s);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.ErrorException("Error while parsing settings", ex);
                    }
                }
                return result;
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter's bool.Parse reads
                // back.
                SetSetting(MobileAppPinEnforcedKey, value.ToString());
            }
        }

        public string ActiveDirectoryAttributeForMobileNumber
        {
            get
            {
                var s = GetSetting(ActiveDirectoryAttributeForMobileNumberKey);
                // Falls back to the "mobile" attribute when nothing is set.
                if (string.IsNullOrEmpty(s))
                {
                    s = "mobile";
                }
                return s;
            }
            // As with the token name, an empty value set here reads back as "mobile".
            set { SetSetting(ActiveDirectoryAttributeForMobileNumberKey, value); }
        }

        public DeliverySettings Delivery
        {
            get
            {
                var s = GetSetting(DeliveryKey);
                var result = new DeliverySettings();
                // Missing or invalid JSON gives a new default DeliverySettings instead of
                // throwing.
                if (s != null)
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<DeliverySettings>(s);
                    }
                    catch (System.Exception)
                    {
                        // There is no entry or it is invalid
                    }
                }
                return result;
            }
            set
            {
                // Serialized with Json.NET's default settings, the same ones the getter
                // deserializes with.
                var strVal = JsonConvert.SerializeObject(value);
                SetSetting(DeliveryKey, strVal);
            }
        }

        public string WhitelistIPList
        {
            get
            {
                var ipList = GetSetting(WhitelistIPListKey);
                // Never returns null, only an empty string when unset.
                if (string.IsNullOrEmpty(ipList))
                {
                    // Turns a null from the accessor into "", so callers can split or compare
                    // without a null check.
                    ipList = string.Empty;
                }
                return ipList;
            }
            set
            {
                SetSetting(WhitelistIPListKey, value);
            }
        }

        public bool WhitelistEnabled
        {
            get
            {
                var s = GetSetting(WhitelistEnabledKey);
                var result = false;
                if (s != null)
                {
                    try
                    {
                        // Same parsing rules as MobileAppPinEnforced.
                        result = bool.Parse(s);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.ErrorException("Error while parsing settings", ex);
                    }
                }
                return result;
            }
            set
            {
                SetSetting(WhitelistEnabledKey, value.ToString());
            }
        }

        /// <summary>
        /// Stored as decimal text; unset or unparseable values give 0.
        /// </summary>
        public uint WhitelistComponents
        {
            get
            {
                var s = GetSetting(WhitelistComponentsKey);
                // Example: "42" gives 42.
                var result = (uint)0;
                if (s != null)
                {
                    try
                    {
                        // Negative or non-numeric text fails to parse; the error is logged and 0
                        // is kept.
                        result = uint.Parse(s);
                    }
                    catch (System.Exception ex)
                    {
                        // Text above 4294967295, such as "4294967296", overflows and also ends
                        // here with 0.
                        Logger.ErrorException("Error while parsing settings", ex);
                    }
                }
                return result;
            }
            set
            {
                // uint.ToString writes plain digits, such as "42", which uint.Parse reads back.
                SetSetting(WhitelistComponentsKey, value.ToString());
            }
        }

        /// <summary>
        /// Assigned only in the constructor; every get and set goes through it.
        /// </summary>
        private ISettingsAccessor _provider;

        private string GetSetting(string name)
        {
            // Every getter reads through here, always within the Core scope.
            return _provider.Get(CoreScope, name);
        }

        private void SetSetting(string name, string value)
        {
            _provider.Set(CoreScope, name, value);
        }
    }
}
