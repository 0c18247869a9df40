/*
 * Builds every settings group for the connector from a single ISettingsService when constructed.
 * Some groups take the service directly, while others take a SettingsAccessorUsingService, and a
 * new accessor is created for each of those. The fields are readonly, so the group objects are
 * fixed once construction ends.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Settings;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class Settings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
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
            ADFSAdapter = new ADFSAdapterSettings(settingsService);
            // The local credential provider gets two objects, component settings and global
            // settings, both keyed by the LCP string value. The RDP provider reuses the
            // CredentialProviderSettings type with the RDP value.
            LocalCredentialProviderSettings = new CredentialProviderSettings(new SettingsAccessorUsingService(settingsService), ComponentType.LCP.GetStringValue());
            LocalCredentialProviderGlobalSettings = new GlobalCredentialProviderSettings(new SettingsAccessorUsingService(settingsService), ComponentType.LCP.GetStringValue());
            RDPCredentialProviderSettings = new CredentialProviderSettings(new SettingsAccessorUsingService(settingsService), ComponentType.RDP.GetStringValue());
            HardTokenSettings = new HardTokenSettings(settingsService);
        }
    }
}
