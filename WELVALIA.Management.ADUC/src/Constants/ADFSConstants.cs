/*
 * Holds the Windows service name of the ADFS service.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public class ADFSConstants
    {
        public const string ADFSServiceName = "adfssrv";
    }
}
