using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc {
    /// <summary>
    /// Names the management console tabs. Each member's StringValue holds text that matches the
    /// member name, except Radius, whose text is RADIUS.
    /// </summary>
    public enum MmcTabs {
        [StringValue("Domain")]
        Domain,
        [StringValue("RADIUS")]
        Radius,
        [StringValue("Settings")]
        Settings,
        [StringValue("AuthApi")]
        AuthApi,
        [StringValue("RemoteDesktop")]
        RemoteDesktop,
        [StringValue("FatalError")]
        FatalError,
        [StringValue("HardTokens")]
        HardTokens,
        [StringValue("LocalLogin")]
        LocalLogin,
        [StringValue("AdvancedSettings")]
        AdvancedSettings
    }
}
