namespace WELVALIA.Core.Services
{
    public class OfflineAuthenticationService
    {
    }
}
