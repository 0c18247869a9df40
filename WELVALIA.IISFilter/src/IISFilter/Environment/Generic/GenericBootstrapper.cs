/*
 * Builds the generic environment. It registers the component under the type iis_owa, sending an
 * ExchangeConfig's Name and version as extra parameters. It then wraps the ExchangeConfig made
 * from the returned registration in a GenericEnvironment and passes itself as the config manager.
 */
using System;
using WELVALIA.IISFilter.Environment.Exchange;
using WELVALIA.Services.Connector;

namespace WELVALIA.IISFilter.Environment.Generic
{
    public class GenericBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {                       
        private readonly Version _applicationVersion;

        private String _machineName;
        private String MachineName
        {
            // Read from the machine on first use and cached afterwards.
            get { return _machineName ?? (_machineName = System.Environment.MachineName); }
        }        

        public GenericBootstrapper(Version applicationVersion)
        {            
            _applicationVersion = applicationVersion;
        }

        public IEnvironment CreateEnvironment()
        {
            var config = GetOrCreateConfig();
            return new GenericEnvironment(config, this);
        }

        private IEnvironmentConfig GetOrCreateConfig()
        {
            var newConfig = new ExchangeConfig(_applicationVersion);
            var additionalParams = newConfig.ToComponentRegistrationAdditionalParams();

            // Registration runs on every CreateEnvironment call, and the returned IIS settings
            // become the config's hash secret and version.
            var componentRegistration = ComponentRegistrationHelper.RegisterComponent(
                "iis_owa",
                additionalParams, canBeComponentStartup: true, getSettingsOnlyAfterVersion: null
            );

            return new ExchangeConfig(componentRegistration); // Attention, this is intentional.
        }
    }
}
