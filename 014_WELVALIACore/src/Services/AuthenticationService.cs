namespace WELVALIA.Core.Services
{
    public class AuthenticationService
    {
    }
}
