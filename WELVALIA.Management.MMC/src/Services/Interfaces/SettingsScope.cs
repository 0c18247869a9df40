/*
 * Settings scopes, each tagged with a StringValue text; sixteen members numbered zero to fifteen
 * in declared order.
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
        /// Stats is the only member whose StringValue differs from its name, so code reading the
        /// text gets "Statistics", not "Stats".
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
        /// <summary>
        /// Last member, value 15; members appended after it leave earlier numbers unchanged.
        /// </summary>
        [StringValue("IdentityProviderConfigurations")]
        IdentityProviderConfigurations
    }
}
