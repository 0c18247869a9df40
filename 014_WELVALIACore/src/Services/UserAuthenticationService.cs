namespace WELVALIA.Core.Services
{
    public class UserAuthenticationService
    {
    }
}
