/*
 * Builds ComponentSettings for one configuration path. On every call it fetches the component's
 * registration and combines that path's entry with the component-wide settings.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IdentityProvider.TFA
{
    /// <summary>
    /// The settings of one configuration (its path): Enabled and AllowNon2FaUsers are kept per
    /// configuration in the registration, the rest is the component's.
    /// </summary>
    public class ComponentSettingsGetter_PerConfiguration : IComponentSettingsGetter
    {
        private readonly IComponentRegistrationGetter registrationGetter;
        /// <summary>
        /// Compared with each configuration's Path using ordinal, case-sensitive string equality.
        /// </summary>
        private readonly string configurationPath;

        public ComponentSettingsGetter_PerConfiguration(IComponentRegistrationGetter registrationGetter, string configurationPath)
        {
            this.registrationGetter = registrationGetter;
            this.configurationPath = configurationPath;
        }

        public ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams)
        {
            // Fetched again on every call, so changes to the registration show up without
            // rebuilding this object; additionalParams is passed through unchanged.
            ComponentRegistration registration = registrationGetter.GetComponentRegistration(componentType, additionalParams);
            // Single throws InvalidOperationException when no configuration has this path or when
            // more than one does, so each path must appear exactly once in the registration.
            IdentityProviderConfiguration conf = registration.IdentityProviderConfigurations.Single(x => x.Path == configurationPath);
            return new ComponentSettings
            {
                Enabled = conf.Enabled,
                AllowNon2FaUsers = conf.AllowNon2FaUsers,
                SiteUrl = registration.Settings.SiteUrl,
                FidoOrigin = registration.Settings.FidoOrigin
            };
        }
    }
}
