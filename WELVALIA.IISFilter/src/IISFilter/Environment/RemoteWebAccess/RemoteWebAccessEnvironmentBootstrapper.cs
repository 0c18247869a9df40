/*
 * Builds the Remote Web Access environment. The bootstrapper registers the component as "iis_rwa"
 * and wraps the returned registration in a RemoteWebAccessConfig. It then builds either the old or
 * the current environment class, according to a flag fixed at construction. The config class
 * supplies the name and component type used for that registration.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.RemoteWebAccess
{
    public class RemoteWebAccessBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {
        private readonly Version _applicationVersion;
        /// <summary>
        /// Set by the factory: true only when the older "remote.dll" application is detected.
        /// </summary>
        private readonly bool _useOldEnvironment;

        public RemoteWebAccessBootstrapper(Version applicationVersion, bool useOldEnvironment)
        {
            this._applicationVersion = applicationVersion;
            this._useOldEnvironment = useOldEnvironment;
        }

        public IEnvironment CreateEnvironment()
        {
            IEnvironmentConfig environmentConfig = this.GetOrCreateConfig();
            // Both environment types receive the same config and this bootstrapper as config
            // manager.
            if (this._useOldEnvironment)
            {
                return new RemoteWebAccessOldEnvironment(environmentConfig, this);
            }
            return new RemoteWebAccessEnvironment(environmentConfig, this);
        }

        private IEnvironmentConfig GetOrCreateConfig()
        {
            // The version-only config supplies the registration parameters, and the config
            // returned wraps the registration result. Registration repeats on every
            // CreateEnvironment call.
            return new RemoteWebAccessConfig(
                ComponentRegistrationHelper.RegisterComponent(
                    "iis_rwa",
                    new RemoteWebAccessConfig(this._applicationVersion).ToComponentRegistrationAdditionalParams(), canBeComponentStartup: true, getSettingsOnlyAfterVersion: null)
                );
        }
    }

    public class RemoteWebAccessConfig : BaseEnvironmentConfig
    {
        public RemoteWebAccessConfig(Version applicationVersion) : base(applicationVersion)
        {
        }

        public RemoteWebAccessConfig(ComponentRegistration componentRegistration) : base(componentRegistration)
        {
        }

        public override string Name => "Remote Web Access";

        public override string ComponentType => "iis_rwa";
    }
}
