using System;
using System.Configuration;
using WELVALIA.Constants;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Utilities.Config
{
    public class Helper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// When set to false, all settings read as missing and every getter returns its default.
        /// </summary>
        private static bool appConfigActivated = true;

        public static bool AppConfigActivated
        {
            set
            {
                appConfigActivated = value;
            }
        }

        private static bool IsSecured(string key)
        {
            return AlrilixConfigKeys.IsSecured(key);
        }

        public static System.Collections.Specialized.NameValueCollection GetAppSettings()
        {
            if (!appConfigActivated)
            {
                return new System.Collections.Specialized.NameValueCollection();
            }
            return ConfigurationManager.AppSettings;
        }

        public static string GetStringSetting(string key, string defaultSetting, bool logIfNotConfigured = true)
        {
            var settingOption = GetAppSettings().GetOption(key);

            if (settingOption.HasValue)
            {
                // Values of secured keys are masked as *** in every log line.
                Logger.Debug("Setting value for {0} : {1}", key, IsSecured(key) ? "***" : settingOption.Value);
                return settingOption.Value;
            }
            if (logIfNotConfigured)
            {
                Logger.Debug("No setting configured for {0}, reverting to default : {1}", key, IsSecured(key) ? "***" : defaultSetting);
            }
            return defaultSetting;
        }

        public static bool GetBooleanSetting(string key, bool defaultSetting, bool logIfNotConfigured = true)
        {
            var settingOption = GetAppSettings().GetOption(key);

            if (settingOption.HasValue)
            {
                try
                {
                    // An unparsable value is logged as an error and the default is returned; it is
                    // never thrown to the caller.
                    var value = Boolean.Parse(settingOption.Value);
                    Logger.Debug("Parsed setting value for binding {0} : {1}", key, IsSecured(key) ? "***" : value.ToString());
                    return value;
                }
                catch (Exception)
                {
                    Logger.Error("Unable to parse setting value for key binding {0} : {1}.  Check your app.config.", key, IsSecured(key) ? "***" : settingOption.Value);
                }
            }
            if (logIfNotConfigured)
            {
                Logger.Debug("No setting configured for {0}, reverting to default : {1}", key, IsSecured(key) ? "***" : defaultSetting.ToString());
            }
            return defaultSetting;
        }

        public static Int32 GetIntegerSetting(string key, Int32 defaultSetting, bool logIfNotConfigured = true)
        {
            var settingOption = GetAppSettings().GetOption(key);

            if (settingOption.HasValue)
            {
                try
                {
                    var value = Int32.Parse(settingOption.Value);
                    Logger.Debug("Parsed setting value for binding {0} : {1}", key, IsSecured(key) ? "***" : value.ToString());
                    return value;
                }
                catch (Exception)
                {
                    Logger.Error("Unable to parse setting value for key binding {0} : {1}.  Check your app.config.", key, IsSecured(key) ? "***" : settingOption.Value);
                }
            }
            if (logIfNotConfigured)
            {
                Logger.Debug("No setting configured for {0}, reverting to default : {1}", key, IsSecured(key) ? "***" : defaultSetting.ToString());
            }
            return defaultSetting;
        }

        public static TimeSpan GetTimeSpanSetting(string key, TimeSpan defaultSetting, bool logIfNotConfigured = true)
        {
            var settingOption = GetAppSettings().GetOption(key);

            if (settingOption.HasValue)
            {
                TimeSpan value;
                // Uses TryParse, so bad values fall back to the default without an exception. The
                // format follows the current culture.
                if (TimeSpan.TryParse(settingOption.Value, out value))
                {
                    Logger.Debug("Parsed setting value for binding {0} : {1}", key, IsSecured(key) ? "***" : value.ToString());
                    return value;
                }
                Logger.Error("Unable to parse setting value for key binding {0} : {1}.  Check app.config.", key, IsSecured(key) ? "***" : settingOption.Value);
            }
            if (logIfNotConfigured)
            {
                Logger.Debug("No setting configured for {0}, reverting to default : {1}", key, IsSecured(key) ? "***" : defaultSetting.ToString());
            }
            return defaultSetting;
        }
    }
}
