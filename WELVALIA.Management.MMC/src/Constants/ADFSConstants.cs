/*
 * Holds the Windows service name of the AD FS service.
 */
namespace WELVALIA.Constants
{
    public class ADFSConstants
    {
        public const string ADFSServiceName = "adfssrv";
    }
}
