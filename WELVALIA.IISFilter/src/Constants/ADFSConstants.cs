/*
 * Holds the Windows service name used to refer to the ADFS service.
 */
namespace WELVALIA.Constants
{
    public class ADFSConstants
    {
        public const string ADFSServiceName = "adfssrv";
    }
}
