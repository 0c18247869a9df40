/*
 * Holds one integer compatibility level per component. All eight are 10, and because they are
 * const they are copied into callers at compile time.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public class CompatibilityConstants
    {
        public const int MMC = 10;
        public const int ADUC = 10;
        public const int CREDENTIAL_PROVIDER_PROXY = 10;
        public const int IIS_FILTER = 10;
        public const int RADIUS = 10;
        public const int ADFS_ADAPTER = 10;
        public const int SETUP = 10;
        public const int IDENTITY_PROVIDER_CONNECTOR = 10;
    }
}
