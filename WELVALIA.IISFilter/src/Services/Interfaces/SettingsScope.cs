/*
 * Names the settings scopes, each carrying its string key through a StringValue attribute. Most
 * keys equal the member name.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces
{
    public enum SettingsScope
    {
        [StringValue("OWA")]
        OWA,
        [StringValue("Core")]
        Core,
        [StringValue("RADIUS")]
        RADIUS,
        [StringValue("Licensing")]
        Licensing,
        /// <summary>
        /// Stats is the one member whose key differs from its name, since it maps to "Statistics".
        /// A lookup built from the member name would therefore miss it.
        /// </summary>
        [StringValue("Statistics")]
        Stats,
        [StringValue("AuthApi")]
        AuthApi,
        [StringValue("IISFilter")]
        IISFilter,
        [StringValue("WindowsLocalCredentialProvider")]
        WindowsLocalCredentialProvider,
        [StringValue("RDPCredentialProvider")]
        RDPCredentialProvider,
        [StringValue("HardTokens")]
        HardTokens,
        [StringValue("ADFSAdapter")]
        ADFSAdapter,
        [StringValue("Components")]
        Components,
        [StringValue("ComponentTypesOptions")]
        ComponentTypesOptions,
        [StringValue("Counters")]
        Counters,
        [StringValue("Start2FaCounters")]
        Start2FaCounters,
        [StringValue("IdentityProviderConfigurations")]
        IdentityProviderConfigurations
    }
}
