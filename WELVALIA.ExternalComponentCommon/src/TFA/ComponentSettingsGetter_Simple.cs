/*
 * Reads component settings from the Settings of whatever registration the injected getter returns.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.ExternalComponentCommon.TFA {
	public class ComponentSettingsGetter_Simple : IComponentSettingsGetter {
		IComponentRegistrationGetter registrationGetter;

		public ComponentSettingsGetter_Simple (IComponentRegistrationGetter registrationGetter) {
			this.registrationGetter = registrationGetter;
		}

		public ComponentSettings GetComponentSettings (string componentType, Dictionary<string, string> additionalParams) {
			// A null registration from the getter makes this throw NullReferenceException.
			return registrationGetter.GetComponentRegistration (componentType, additionalParams).Settings;
		}
	}
}
