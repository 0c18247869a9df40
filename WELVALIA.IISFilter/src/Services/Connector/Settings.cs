/*
 * Builds every settings group the connector reads, all backed by the same ISettingsService. Some
 * groups take the service directly, while others each get their own SettingsAccessorUsingService
 * wrapper around it. The credential provider groups are also given a component name string from
 * StringEnums. All fields are readonly, so they are set only in the constructor and stay fixed for
 * the life of the instance.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Settings;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class Settings
    {
        public readonly RadiusSettings Radius;
        public readonly CoreSettings Core;
        public readonly ApiSettings Api;
        public readonly IISFilterSettings IISFilter;
        public readonly ADFSAdapterSettings ADFSAdapter;
        public readonly CredentialProviderSettings LocalCredentialProviderSettings;
        public readonly GlobalCredentialProviderSettings LocalCredentialProviderGlobalSettings;
        public readonly CredentialProviderSettings RDPCredentialProviderSettings;
        public readonly HardTokenSettings HardTokenSettings;

        public Settings(ISettingsService settingsService)
        {
            Logger.Debug("Setting class initialized!");
            Radius = new RadiusSettings(settingsService);
            Core = new CoreSettings(new SettingsAccessorUsingService(settingsService));
            Api = new ApiSettings(settingsService);
            IISFilter = new IISFilterSettings(settingsService);
            ADFSAdapter= new ADFSAdapterSettings(settingsService);
            LocalCredentialProviderSettings = new CredentialProviderSettings(new SettingsAccessorUsingService(settingsService),
                Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.WindowsLocalCredentialProvider));
            LocalCredentialProviderGlobalSettings = new GlobalCredentialProviderSettings(new SettingsAccessorUsingService(settingsService),
                Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.WindowsLocalCredentialProvider));
            // RDPCredentialProviderSettings is keyed by the IISFilter component name, whereas the
            // two local credential provider groups above use WindowsLocalCredentialProvider.
            RDPCredentialProviderSettings = new CredentialProviderSettings(new SettingsAccessorUsingService(settingsService),
                Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.IISFilter));
            HardTokenSettings = new HardTokenSettings(settingsService);
        }

        /// <summary>
        /// Static initializers run before the first instance is built, so Logger is already set
        /// when the constructor logs, even though it is declared after the constructor.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
