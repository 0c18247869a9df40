/*
 * Turns the version of the installed Dynamics CRM application DLL into a bootstrapper, but only
 * for major versions 6, 7 and 8. Creating an environment registers the component as "iis_dynamics"
 * and wraps the returned registration in a DynamicsCrmConfig. That config, together with the
 * bootstrapper itself acting as config manager, is passed to an environment-creator delegate.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.DynamicsCrm
{
    public class DynamicsCrmBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {
        private readonly Version _applicationVersion;
        /// <summary>
        /// The delegate decides which BaseDynamicsCrmEnvironment subclass gets built; the factory
        /// below passes one that creates DynamicsCrmEnvironment.
        /// </summary>
        private readonly Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseDynamicsCrmEnvironment> _environmentCreator;

        public DynamicsCrmBootstrapper(Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseDynamicsCrmEnvironment> environmentCreator,
            Version applicationVersion)
        {
            this._environmentCreator = environmentCreator;
            this._applicationVersion = applicationVersion;
        }

        public IEnvironment CreateEnvironment()
        {
            IEnvironmentConfig environmentConfig = this.GetOrCreateConfig();
            // The bootstrapper passes itself as the IEnvironmentConfigManager, so the environment
            // reaches config management through this object.
            return this._environmentCreator(environmentConfig, this);
        }

        private IEnvironmentConfig GetOrCreateConfig()
        {
            // A version-only config is built first, only to produce the registration parameters.
            // The registration result is then wrapped in a second config, which is the one
            // returned. Registration runs again on every CreateEnvironment call.
            return new DynamicsCrmConfig(
                ComponentRegistrationHelper.RegisterComponent(
                    "iis_dynamics",
                    new DynamicsCrmConfig(_applicationVersion).ToComponentRegistrationAdditionalParams(), canBeComponentStartup: true, getSettingsOnlyAfterVersion: null)
                );
        }
    }

    public class DynamicsCrmConfig : BaseEnvironmentConfig
    {
        public DynamicsCrmConfig(Version applicationVersion) : base(applicationVersion)
        {
        }

        public DynamicsCrmConfig(ComponentRegistration componentRegistration) : base(componentRegistration)
        {
        }

        public override string Name => "Dynamics CRM";

        public override string ComponentType => "iis_dynamics";
    }

    public static class DynamicsCrmEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetDynamicsCrmBootstrapper()
        {
            // A null result means the DLL was not found, and the method then returns null.
            Version webApplicationDllVersion = ApplicationDetectionHelper.GetWebApplicationDllVersion("Microsoft.Crm.Application.Components.Application.dll");
            if (webApplicationDllVersion != null)
            {
                int major = webApplicationDllVersion.Major;
                // Majors 6, 7 and 8 share one branch. Any other major, for example 9, falls
                // through to the null return.
                switch (major)
                {
                    case 7:
                    case 8:
                    case 6:
                        Logger.Trace("Constructing {0} for {1}",
                            "DynamicsCrmBootstrapper",
                            "DynamicsCrmEnvironment");

                        return new DynamicsCrmBootstrapper(
                            (IEnvironmentConfig config, IEnvironmentConfigManager configManager) => new DynamicsCrmEnvironment(config, configManager),
                            webApplicationDllVersion);
                }
            }
            // Null means this factory offers no bootstrapper for the running application.
            return null;
        }
    }
}
