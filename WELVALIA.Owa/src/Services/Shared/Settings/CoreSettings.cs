/*
 * Reads and writes two mobile-app settings in the Core scope of an ISettingsService. Each access
 * fetches the value, with no caching, and a default is substituted when the value is missing or
 * unusable.
 */
using System;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Settings
{
    public class CoreSettings
    {
        private static readonly string CoreScope = SettingsScope.Core.GetStringValue();

        private const string MobileAppTokenNameKey = "mobile_app_token_name";
        private const string MobileAppPinEnforcedKey = "mobile_app_pin_enforced";

        private readonly ISettingsService _provider;

        public CoreSettings(ISettingsService provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Returns null when the service has no such setting, which both getters treat as unset.
        /// </summary>
        private string GetSetting(string name)
        {
            var setting = _provider.GetSetting(CoreScope, name);
            return setting != null ? setting.Value : null;
        }

        private void SetSetting(string name, string value)
        {
            _provider.SetSetting(CoreScope, name, value);
        }
        

        public string MobileAppTokenName
        {
            get
            {
                // A null or empty value falls back to "Secure Login"; that default is returned but
                // not written to the store.
                var value = this.GetSetting(MobileAppTokenNameKey);
                if (string.IsNullOrEmpty(value))
                {
                    value = "Secure Login";
                }
                return value;
            }
            set { this.SetSetting(MobileAppTokenNameKey, value); }
        }

        public bool MobileAppPinEnforced
        {
            get
            {
                try
                {
                    // bool.Parse throws on null or non-boolean text, and the catch turns any such
                    // failure into false, so a missing setting means the PIN is not enforced.
                    return bool.Parse(this.GetSetting(MobileAppPinEnforcedKey));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set { this.SetSetting(MobileAppPinEnforcedKey, value.ToString()); }
        }
    }
}
