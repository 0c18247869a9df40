/*
 * Reads and writes one hard-token on/off flag through the settings service, stored as text under
 * the hard-token component scope. The getter returns false whenever the stored text is absent,
 * empty or not a boolean. The setter writes the bool's ToString form, which bool.TryParse reads
 * back.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Shared.Settings
{
    public class HardTokenSettings
    {
        private readonly ISettingsService _settings;
        /// <summary>
        /// Computed once from the component enum and shared by every read and write of this class.
        /// </summary>
        private static readonly string Scope = StringEnums.GetStringValue(ComponentType.HardTokens);
        private const string HardTokensEnabledKey = "hard_tokens_enabled";

        public HardTokenSettings(ISettingsService settingsService)
        {
            _settings = settingsService;
        }

        public bool HardTokensEnabled
        {
            get
            {
                var setting = GetSetting(HardTokensEnabledKey);
                if(setting.HasValue && !string.IsNullOrEmpty(setting.Value))
                {
                    bool value;
                    var isBool = bool.TryParse(setting.Value, out value);
                    if (isBool)
                        return value;
                }
                return false;
            }
            set
            {
                SetSetting(HardTokensEnabledKey, value.ToString());
            }
        }

        private Option<string> GetSetting(string key)
        {
            return Option.Create(_settings.GetSetting(Scope, key))
                .Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(Scope, key, value);
        }
    }
}
