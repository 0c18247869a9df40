/*
 * Gets component settings by loading the whole registration for the component type from the
 * injected getter and returning only its Settings. Each call asks the getter again, with no
 * caching here.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.Generic;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class ComponentSettingsGetter_Simple : IComponentSettingsGetter
    {
        private IComponentRegistrationGetter registrationGetter;

        public ComponentSettingsGetter_Simple(IComponentRegistrationGetter registrationGetter)
        {
            this.registrationGetter = registrationGetter;
        }

        public ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams)
        {
            return this.registrationGetter.GetComponentRegistration(componentType, additionalParams).Settings;
        }
    }
}
