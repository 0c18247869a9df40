/*
 * Puts the settings service behind the same ping, recreate and fault-translation steps as the
 * other wrappers, forwarding component, key and value arguments unchanged for reads and writes.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class SettingsServiceWithRetry : AutoRetryableService<ISettingsService>, ISettingsService
    {
        public SettingsServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction) { }

        /// <summary>
        /// A WelvaliaFault raised by the server for this lookup reaches the caller as the local
        /// exception the fault describes, not as a FaultException.
        /// </summary>
        public Setting GetSetting(string component, string key)
        {
            return WithAllTheHelpICanGet(()=> Service.GetSetting(component, key));
        }

        public void SetSetting(string component, string key, string value)
        {
            WithAllTheHelpICanGet(() => Service.SetSetting(component, key, value));
        }

        public List<Setting> GetSettings(string component)
        {
            return WithAllTheHelpICanGet(() => Service.GetSettings(component));
        }

        public List<string> GetComponents()
        {
            return WithAllTheHelpICanGet(() => Service.GetComponents());
        }
    }
}
