/*
 * Auth API exception for missing API credentials, built either with its fixed default message or
 * with a caller-supplied one.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaAuthApiNoCredentialsConfiguredException : WelvaliaAuthApiException
    {
        public WelvaliaAuthApiNoCredentialsConfiguredException() : base("No credentials have been configured for the Auth API. API authentication failed.")
        {
        }

        public WelvaliaAuthApiNoCredentialsConfiguredException(string message) : base(message)
        {
        }
    }
}
