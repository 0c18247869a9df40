/*
 * Reads app settings from the application's configuration file.
 */
using System.Configuration;

namespace WELVALIA.Owa.Settings
{
    public class DefaultConfigurationManager : IConfigurationManager
    {
        public string GetAppSetting(string name)
        {
            // Null when the key is absent.
            return ConfigurationManager.AppSettings[name];
        }
    }
}
