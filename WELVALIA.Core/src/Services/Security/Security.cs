/*
 * Lists how a machine name is described and which kind of user is logged in, with NONE or UNKNOWN
 * first.
 */
namespace WELVALIA.Core.Services.Security
{
    public enum MachineNameDescriptionType
    {
        NONE,
        RUNNING_AS,
        INVITED_BY,
        AUTHENTICATION_SERVER_COMPUTER,
        USING_API
    }

    public enum LoggedInUserType
    {
        UNKNOWN,
        WEB_CONSOLE_ADMIN,
        DOMAIN_USER,
        API_CREDENTIALS,
        COMPONENT_CREDENTIALS
    }
}
