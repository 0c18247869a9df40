using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// The settings service of components older than 2.7: they read single settings by scope and
    /// key, which the settings provider keeps in its older layout.
    /// </summary>
    public class SettingsService : RetryableService, ISettingsService
    {
        private readonly IStorageProvider _storageProvider;

        public SettingsService(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        public Setting GetSetting(string scope, string key)
        {
            return new Setting(scope, key, _storageProvider.Get().settingsProvider.GetOld(scope, key));
        }
    }
}
