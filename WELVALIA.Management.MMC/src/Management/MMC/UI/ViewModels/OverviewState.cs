using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Representation of the components / status.
    /// </summary>
    public enum OverviewState
    {
        /// <summary>
        /// The unknown state.
        /// </summary>
        [StringValue("icon_64_orange.png")]
        Unknown,
        /// <summary>
        /// The ok state.
        /// </summary>
        [StringValue("icon_64_green.png")]
        Ok,
        /// <summary>
        /// The error state.
        /// </summary>
        [StringValue("icon_64_red.png")]
        Error,
        /// <summary>
        /// The warning state.
        /// </summary>
        [StringValue("icon_64_orange.png")]
        Warning
    }
}
