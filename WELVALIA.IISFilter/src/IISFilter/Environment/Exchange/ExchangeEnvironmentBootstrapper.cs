/*
 * Registers the mail and control panel components with the central service and builds their
 * environments. Each bootstrapper keeps the detected application version and a creator delegate.
 * CreateEnvironment first registers, using a version-only config to supply the registration
 * parameters. It wraps the service's answer in a new config and passes that config, with the
 * bootstrapper itself as config manager, to the creator. The two config classes differ only in
 * Name and ComponentType. Because the creator picks the concrete environment subclass, the
 * bootstrappers need no knowledge of version-specific environments.
 */
using WELVALIA.IISFilter.Helper;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.Exchange
{
    /// <summary>
    /// Builds the mail environment through a supplied creator after registering "iis_owa".
    /// </summary>
    public class ExchangeBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {
        private readonly Version _applicationVersion;
        /// <summary>
        /// Supplied by the caller; it receives the registered config and this bootstrapper, and
        /// whatever it returns is handed back unchanged.
        /// </summary>
        private readonly Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseExchangeEnvironment> _exchangeCreator;

        public ExchangeBootstrapper(Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseExchangeEnvironment> exchangeCreator,
            Version applicationVersion)
        {
            this._exchangeCreator = exchangeCreator;
            this._applicationVersion = applicationVersion;
        }

        /// <summary>
        /// Each call registers "iis_owa" again; registration has to finish first because the
        /// environment is built from the config it returns.
        /// </summary>
        public IEnvironment CreateEnvironment()
        {
            IEnvironmentConfig environmentConfig = this.GetOrCreateConfig();
            return this._exchangeCreator(environmentConfig, this);
        }

        /// <summary>
        /// The version-only config supplies the registration parameters, and the service's answer
        /// becomes the live config.
        /// </summary>
        private IEnvironmentConfig GetOrCreateConfig()
        {
            // The component type passed here is the same string as ExchangeConfig.ComponentType
            // below.
            return new ExchangeConfig(
                ComponentRegistrationHelper.RegisterComponent(
                    "iis_owa",
                    new ExchangeConfig(_applicationVersion).ToComponentRegistrationAdditionalParams(), canBeComponentStartup: true, getSettingsOnlyAfterVersion: null)
                );
        }
    }

    /// <summary>
    /// One constructor takes only the version, for building registration parameters; the other
    /// takes the service's registration, for the live config.
    /// </summary>
    public class ExchangeConfig : BaseEnvironmentConfig
    {
        public ExchangeConfig(Version applicationVersion) : base(applicationVersion)
        {
        }

        public ExchangeConfig(ComponentRegistration componentRegistration) : base(componentRegistration)
        {
        }

        public override string Name => "Outlook Web App";

        public override string ComponentType => "iis_owa";
    }

    /// <summary>
    /// Same flow as the mail bootstrapper, but registers under a separate component type,
    /// "iis_owa_ctrl_panel".
    /// </summary>
    public class ExchangeControlPanelBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {
        private readonly Version _applicationVersion;
        /// <summary>
        /// Typed to the control panel base environment, so a creator for the mail environment
        /// cannot be passed in here.
        /// </summary>
        private readonly Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseExchangeControlPanelEnvironment> _exchangeCreator;

        public ExchangeControlPanelBootstrapper(Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseExchangeControlPanelEnvironment> exchangeCreator,
            Version applicationVersion)
        {
            this._exchangeCreator = exchangeCreator;
            this._applicationVersion = applicationVersion;
        }

        public IEnvironment CreateEnvironment()
        {
            IEnvironmentConfig environmentConfig = this.GetOrCreateConfig();
            return this._exchangeCreator(environmentConfig, this);
        }

        private IEnvironmentConfig GetOrCreateConfig()
        {
            // "iis_owa_ctrl_panel" is the same string as ExchangeControlPanelConfig.ComponentType
            // below.
            return new ExchangeControlPanelConfig(
                ComponentRegistrationHelper.RegisterComponent(
                    "iis_owa_ctrl_panel",
                    new ExchangeControlPanelConfig(_applicationVersion).ToComponentRegistrationAdditionalParams(), canBeComponentStartup: true, getSettingsOnlyAfterVersion: null)
                );
        }
    }

    public class ExchangeControlPanelConfig : BaseEnvironmentConfig
    {
        public ExchangeControlPanelConfig(Version applicationVersion) : base(applicationVersion)
        {
        }

        public ExchangeControlPanelConfig(ComponentRegistration componentRegistration) : base(componentRegistration)
        {
        }

        public override string Name => "Exchange Control Panel";

        public override string ComponentType => "iis_owa_ctrl_panel";
    }
}
