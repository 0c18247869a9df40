/*
 * Adapts the settings service to the ISettingsAccessor interface, passing component and key
 * straight through. Get returns only the setting's Value string, or null when the service returns
 * no setting, and Set forwards its arguments unchanged.
 */
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Settings
{
    public class SettingsAccessorUsingService : ISettingsAccessor
    {
        private ISettingsService settingsService;

        public SettingsAccessorUsingService(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        public string Get(string component, string key)
        {
            var setting = settingsService.GetSetting(component, key);

            return setting != null ? setting.Value : null;
        }

        public void Set(string component, string key, string value)
        {
            settingsService.SetSetting(component, key, value);
        }
    }
}
