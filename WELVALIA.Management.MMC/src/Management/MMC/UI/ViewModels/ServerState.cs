using System.ComponentModel;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// The state of the authentication server.
    /// </summary>
    public enum ServerState
    {
        /// <summary>
        /// Server is upraised and it is delegated to authenticate users.
        /// Status found via Identity check, or heartbeat. User authenticates only via this server.
        /// </summary>
        [StringValue("LightGreen")]
        [Description("Online (Active)")]
        Active,
        /// <summary>
        /// Server is up, but semi upraised. Used as backup server.
        /// </summary>
        [StringValue("LightBlue")]
        Online,
        /// <summary>
        /// Offline, not responding, connection timeout or unable to authenticate.
        /// </summary>
        [StringValue("Pink")]
        Offline,
        /// <summary>
        /// Reachable, but reporting an error.
        /// </summary>
        HasError
    }
}
