/*
 * Groups five per-area setting views, each built from the same ISettingsService in the
 * constructor. The fields are readonly, so an instance keeps those views for its lifetime.
 */
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Settings;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class Settings
    {
        public readonly MmcSettings Mmc;
        public readonly RadiusSettings Radius;
        public readonly OwaSettings Owa;
        public readonly CoreSettings Core;
        public readonly AuthApiSettings AuthApi;

        public Settings(ISettingsService settingsService)
        {
            Logger.Debug("Setting class initialized!");
            Mmc = new MmcSettings(settingsService);
            Radius = new RadiusSettings(settingsService);
            Owa = new OwaSettings(settingsService);
            Core = new CoreSettings(settingsService);
            AuthApi = new AuthApiSettings(settingsService);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
