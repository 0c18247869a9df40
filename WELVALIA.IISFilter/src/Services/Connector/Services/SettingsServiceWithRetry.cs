/*
 * Reads and writes settings through the ISettingsService behind the AutoRetryableService base,
 * each call wrapped as a lambda for WithAllTheHelpICanGet. Each setting is addressed by a
 * component name and a key.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class SettingsServiceWithRetry : AutoRetryableService<ISettingsService>, ISettingsService
    {
        public SettingsServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public Setting GetSetting(string component, string key)
        {
            return WithAllTheHelpICanGet(() => Service.GetSetting(component, key));
        }

        public void SetSetting(string component, string key, string value)
        {
            WithAllTheHelpICanGet(() => Service.SetSetting(component, key, value));
        }
    }
}
