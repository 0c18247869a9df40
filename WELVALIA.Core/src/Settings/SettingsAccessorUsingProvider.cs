/*
 * Adapts an ISettingsProvider to ISettingsAccessor by passing every Get and Set straight to the
 * provider's GetOld and SetOld. Class and constructor are internal, so instances are built only
 * inside this assembly.
 */
using WELVALIA.Services.Shared.Settings;

namespace WELVALIA.Core.Settings
{
    class SettingsAccessorUsingProvider : ISettingsAccessor
    {
        private ISettingsProvider provider;

        internal SettingsAccessorUsingProvider(ISettingsProvider provider)
        {
            this.provider = provider;
        }

        public string Get(string component, string key)
        {
            return provider.GetOld(component, key);
        }

        public void Set(string component, string key, string value)
        {
            provider.SetOld(component, key, value);
        }
    }
}
