/*
 * Gives typed read and write access to two mobile app settings that the settings provider stores
 * as strings under the Core scope. The getters supply defaults: the token name falls back to
 * "Secure Login", and the PIN flag falls back to false when the stored text can't be parsed. The
 * setters write the values back as strings.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Core.Settings
{
    /// <summary>
    /// Encapsulation of well-known keys and their conversion to typed values.
    /// </summary>
    public class CoreSettings
    {
        private const string MobileAppTokenNameKey = "mobile_app_token_name";
        private const string MobileAppPinEnforcedKey = "mobile_app_pin_enforced";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISettingsProvider _provider;
        /// <summary>
        /// The Core scope string is computed once per type and used for every get and set.
        /// </summary>
        private static readonly string CoreScope = SettingsScope.Core.GetStringValue();

        public CoreSettings(ISettingsProvider provider)
        {
            _provider = provider;
        }

        public string MobileAppTokenName
        {
            get
            {
                var tokenName = GetSetting(MobileAppTokenNameKey);
                // A null or empty stored value gives the default, but a whitespace-only value is
                // returned as it is.
                if (string.IsNullOrEmpty(tokenName))
                    tokenName = "Secure Login";
                return tokenName;
            }
            set
            {
                SetSetting(MobileAppTokenNameKey, value);
            }
        }

        public bool MobileAppPinEnforced
        {
            get
            {
                try
                {
                    // bool.Parse accepts "True" or "false" in any letter case, which matches what
                    // the setter writes. Null or any other text throws and is caught below.
                    return bool.Parse(GetSetting(MobileAppPinEnforcedKey));
                }
                catch (System.Exception ex)
                {
                    Logger.ErrorException("Error while parsing settings", ex);
                    // if not stored, default to false
                    return false;
                }
            }
            set
            {
                // Stores "True" or "False", both of which the getter parses back.
                SetSetting(MobileAppPinEnforcedKey, value.ToString());
            }
        }

        private string GetSetting(string name)
        {
            return _provider.GetCoreSetting(CoreScope, name);
        }

        private void SetSetting(string name, string value)
        {
            _provider.SetCoreSetting(CoreScope, name, value);
        }
    }
}
