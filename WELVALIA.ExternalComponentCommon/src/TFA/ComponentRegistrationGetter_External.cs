/*
 * Caches one component registration behind a lock. The first call loads it, and every call reloads
 * it when alwaysTryReload is set, passing the last loaded version. A null load keeps the previous
 * registration.
 */
using System.Collections.Generic;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.ExternalComponentCommon.TFA {
	public class ComponentRegistrationGetter_External : IComponentRegistrationGetter {
		ComponentRegistration loadedComponentRegistration;
		bool alwaysTryReload;
		object loadedComponentRegistrationLock = new object ();

		public ComponentRegistrationGetter_External (bool alwaysTryReload) {
			this.alwaysTryReload = alwaysTryReload;
		}

		public ComponentRegistration GetComponentRegistration (string componentType, Dictionary<string, string> additionalParams) {
			lock (loadedComponentRegistrationLock) {
				// Without alwaysTryReload, later calls return the cached registration whatever
				// componentType or additionalParams they pass.
				if (loadedComponentRegistration == null || alwaysTryReload) {
					// The lock is held while this runs, so concurrent callers wait for it to
					// finish.
					ComponentRegistration cr = ThreadHelper.InOtherThread (() => {
						return ComponentRegistrationHelper.RegisterComponent (componentType, additionalParams, false, loadedComponentRegistration?.Version);
					});
					// A failed load keeps the old value, so the result is null only if no load has
					// ever succeeded.
					if (cr != null) { 
						loadedComponentRegistration = cr;
					}
				}
				return loadedComponentRegistration;
			}
		}
	}
}
