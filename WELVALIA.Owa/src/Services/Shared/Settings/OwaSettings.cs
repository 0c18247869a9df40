/*
 * Exposes the OWA-scope AllowNon2FaUsers flag, read from and written to an ISettingsService on
 * every access.
 */
using System;
using NLog;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Shared.Settings
{
    public class OwaSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly string OwaScope = SettingsScope.OWA.GetStringValue();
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
                    // A missing setting defaults to true. Any exception while reading or parsing
                    // is logged and also yields true, so the flag is false only when the stored
                    // text parses as false.
                    var retVal = GetSetting(AllowNon2FaUsersKey)
                        .Map(bool.Parse)
                        .GetOrElse(() => true);
                    return retVal;
                }
                catch (Exception ex)
                {
                    Logger.ErrorException("Error while retrieving AllowNon2FaUsers setting", ex);
                    return true;
                }
            }
            // Stored as bool.ToString text, which bool.Parse reads back.
            set { SetSetting(AllowNon2FaUsersKey, value.ToString()); }
        }

        private Option<string> GetSetting(string key)
        {
            return Option.Create(_settings.GetSetting(OwaScope, key)).Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(OwaScope, key, value);
        }
    }
}
