/*
 * Contract for checking a user name and credential, with a failure description.
 */
namespace WELVALIA.Owa.AuthenticationServices
{
    public interface IOwaAuthenticationService
    {
        bool Authenticate(string username, string credential);

        string GetLastFailureDescription { get; }
    }
}
