/*
 * Forwards component registration and unregistration to a component settings service through the
 * inherited WithAllTheHelpICanGet, in the same way as the other retry wrappers.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class ComponentSettingsServiceWithRetry : AutoRetryableService<IComponentSettingsService>, IComponentSettingsService
    {
        public ComponentSettingsServiceWithRetry(ServiceCreator createServiceFunction)
            : base(createServiceFunction)
        {
        }

        public string RegisterComponent(ComponentType componentType, string callerName, string machineName, Dictionary<string, string> additionalParams)
        {
            // All four arguments, including the additionalParams dictionary reference, are
            // captured by the lambda, so changes made to that dictionary before the lambda runs
            // are seen by the call.
            return WithAllTheHelpICanGet(() => Service.RegisterComponent(componentType, callerName, machineName, additionalParams));
        }

        public void UnregisterComponent(ComponentType componentType, string callerName, string machineName, Dictionary<string, string> additionalParams)
        {
            WithAllTheHelpICanGet(() => Service.UnregisterComponent(componentType, callerName, machineName, additionalParams));
        }
    }
}
