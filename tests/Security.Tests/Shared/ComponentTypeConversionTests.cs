/*
 * Checks that each classic component key is accepted by IsClassicComponentType and comes back
 * unchanged from every round trip: whitelist, Mrk, push, and settings scope together with a
 * web-app key.
 */
using WELVALIA.Services.Interfaces;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>Component keys against the enums of whitelisting, recovery keys, push and settings.</summary>
    public class ComponentTypeConversionTests
    {
        [Fact]
        public void Each_classic_component_key_comes_back_from_every_conversion()
        {
            var keys = new[] { "windows_login", "rdp", "iis_owa", "iis_owa_ctrl_panel", "iis_sharepoint",
                               "iis_rwa", "iis_dynamics", "iis_rdweb", "radius", "adfs" };
            foreach (var key in keys)
            {
                Assert.True(key.IsClassicComponentType(), key);
                Assert.Equal(key, DefaultComponentTypesConversions.FromWhitelistComponent(key.ToWhitelistComponent()));
                Assert.Equal(key, DefaultComponentTypesConversions.FromMrkComponent(DefaultComponentTypesConversions.ToMrkComponent(key)));
                Assert.Equal(key, DefaultComponentTypesConversions.FromPushComponent(DefaultComponentTypesConversions.ToPushComponent(key)));
                // Only keys starting with "iis_" get a web-app key; the rest pass null, so
                // FromScopeAndWebAppKey must rebuild them from the scope alone.
                WebAppKeys? webApp = key.StartsWith("iis_") ? key.ToWebAppKey() : (WebAppKeys?)null;
                Assert.Equal(key, DefaultComponentTypesConversions.FromScopeAndWebAppKey(key.ToSettingsScope(), webApp));
            }
        }
    }
}
