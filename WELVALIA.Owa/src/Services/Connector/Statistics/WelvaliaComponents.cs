using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Connector.Statistics
{
    /// <summary>
    /// The component a statistics event comes from, as the event's component text.
    /// </summary>
    public enum WelvaliaComponents
    {
        [StringValue("core")]
        Core,
        [StringValue("owa")]
        OutlookWebAppPlugin,
        [StringValue("aduc")]
        AducPlugin,
        [StringValue("mmc")]
        ManagementConsole
    }
}
