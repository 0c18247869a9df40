/*
 * Gives credential provider settings classes get and set helpers over an ISettingsAccessor. The
 * scope is fixed at construction and passed along with every key. Each call logs the key, but not
 * the value, at debug level. GetSetting wraps the accessor's result with Option.Create so callers
 * can test it with HasValue.
 */
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    public class CredentialProviderSettingsBase
    {
        private ISettingsAccessor _provider;
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        protected readonly string Scope;

        public CredentialProviderSettingsBase(ISettingsAccessor provider, string scope)
        {
            _provider = provider;
            Scope = scope;
        }

        protected Option<string> GetSetting(string key)
        {
            Logger.Debug("Shared.GetSetting [{0}]", key);
            return Option.Create(_provider.Get(Scope, key));
        }

        protected void SetSetting(string key, string value)
        {
            Logger.Debug("Shared.SetSetting [{0}]", key);
            _provider.Set(Scope, key, value);
        }
    }
}
