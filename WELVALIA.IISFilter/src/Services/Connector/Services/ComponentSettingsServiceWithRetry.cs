/*
 * Forwards component registration and unregistration to the IComponentSettingsService behind the
 * AutoRetryableService base, each call wrapped as a lambda for WithAllTheHelpICanGet.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class ComponentSettingsServiceWithRetry : AutoRetryableService<IComponentSettingsService>, IComponentSettingsService
    {
        public ComponentSettingsServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public string RegisterComponent(ComponentType componentType, string callerName, string machineName, Dictionary<string, string> additionalParams)
        {
            // Returns the inner service's string unchanged. The additionalParams reference is
            // captured rather than copied, so the inner call sees the dictionary as it stands when
            // the delegate runs.
            return WithAllTheHelpICanGet(() => Service.RegisterComponent(componentType, callerName, machineName, additionalParams));
        }

        public void UnregisterComponent(ComponentType componentType, string callerName, string machineName, Dictionary<string, string> additionalParams)
        {
            WithAllTheHelpICanGet(() => Service.UnregisterComponent(componentType, callerName, machineName, additionalParams));
        }
    }
}
