/*
 * Fatal client exception whose constructor fills two fixed names, a product name and an admin
 * group name, into an access-denied message.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaManagementServiceAccessDeniedException : WelvaliaFatalClientException
    {
        public WelvaliaManagementServiceAccessDeniedException() : base(string.Format("Access to the {0} Management Service was denied. To enable access, please add your user account to the {1} group.", "SOLVEREN Secure Authentication", "ALRILIX Admins"))
        {
        }
    }
}
