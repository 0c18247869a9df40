/*
 * Exposes the OWA component's AllowNon2FaUsers flag as a typed bool property, stored as text in an
 * ISettingsService under the OWA component's string name. Reading falls back to true when no value
 * is held or when retrieval or parsing throws. Writing stores the bool's ToString form, which
 * bool.Parse accepts when it is read back.
 */
using System;

using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;

using NLog;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Shared.Settings
{
    public class OwaSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly string OwaScope = StringEnums.GetStringValue(ComponentType.OWA);
        private const string AllowNon2FaUsersKey = "AllowNon2FaUsers";

        private readonly ISettingsService _settings;

        public OwaSettings(ISettingsService settings)
        {
            _settings = settings;
        }

        public bool AllowNon2FaUsers
        {
            get
            {
                try
                {
                    // Example: a stored "False" parses to false. If GetSetting holds nothing,
                    // GetOrElse returns true. A stored "no" makes bool.Parse throw, and the catch
                    // below also returns true.
                    var allow = GetSetting(AllowNon2FaUsersKey).Map(bool.Parse).GetOrElse(() => true);
                    return allow;
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so callers reading the flag never see an
                    // exception.
                    Logger.ErrorException("Error while retrieving AllowNon2FaUsers setting", e);
                    return true;
                }
            }
            set { SetSetting(AllowNon2FaUsersKey, value.ToString()); }
        }

        private Option<string> GetSetting(string key)
        {
            // Only the setting's Value string is kept, and it is scoped to the OWA component name.
            return Option
                .Create(_settings.GetSetting(OwaScope, key))
                .Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(OwaScope, key, value);
        }
    }
}
