
namespace WELVALIA.Constants
{
    /// <summary>
    /// Key names for the web console login. The password and its salt are kept under separate keys.
    /// </summary>
    public class WebAdminConfigKeys : AlrilixConfigKeys
    {
        /* Web console user */
        public const string WebConsoleUserKey = "WebConsoleUser";
        /* Web console password */
        public const string WebConsolePasswordKey = "WebConsolePassword";
        /* Web console password salt */
        public const string WebConsolePasswordSaltKey = "WebConsolePasswordSalt";

        /// <summary>
        /// The private constructor blocks instances, so only the constants are used.
        /// </summary>
        private WebAdminConfigKeys()
        {
        }
    }
}
