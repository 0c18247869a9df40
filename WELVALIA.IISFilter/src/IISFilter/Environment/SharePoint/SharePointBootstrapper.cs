/*
 * Registers the component under type iis_sharepoint, then builds the environment through the
 * creator delegate chosen by SharePointEnvironmentFactory, so one bootstrapper class serves every
 * recognised SharePoint version. The config sent for registration carries only Name and version;
 * the config handed on is rebuilt from the registration result.
 */
using System;
using System.Web;
using WELVALIA.Services.Connector;
using WELVALIA.Utilities;
using Microsoft.Win32;
using NLog;

namespace WELVALIA.IISFilter.Environment.SharePoint
{
	public class SharePointBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
	{
		private readonly Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseSharePointEnvironment> _sharepointCreator;
		private readonly Version _applicationVersion;

		public SharePointBootstrapper(Func<IEnvironmentConfig, IEnvironmentConfigManager, BaseSharePointEnvironment> sharepointCreator, Version applicationVersion)
		{
			_sharepointCreator = sharepointCreator;
			_applicationVersion = applicationVersion;
		}

		public IEnvironment CreateEnvironment()
		{
			var config = GetOrCreateConfig();

			// Passes itself as the config manager alongside the registered config.
			return _sharepointCreator(config, this);
		}

		private IEnvironmentConfig GetOrCreateConfig()
		{
            var newConfig = new SharePointConfig(_applicationVersion);
            var additionalParams = newConfig.ToComponentRegistrationAdditionalParams();

            var componentRegistration = ComponentRegistrationHelper.RegisterComponent(
                "iis_sharepoint",
                additionalParams, canBeComponentStartup: true, getSettingsOnlyAfterVersion: null
            );

            return new SharePointConfig(componentRegistration);
        }
	}
}
