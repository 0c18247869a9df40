/*
 * Adapts an IAuthenticationService so every call goes through the checks in AutoRetryableService.
 * Before each call the current proxy is pinged. If that fails, it is recreated from the cached
 * endpoint, and if a second ping also fails, it is recreated through fresh discovery. The wrapped
 * call itself then runs once: an EndpointNotFoundException from it surfaces as
 * WelvaliaServerConnectionFailed, and a FaultException carrying a WelvaliaFault is rethrown as the
 * exception that fault describes. Because the class implements the same interface, callers can use
 * it in place of the raw service.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class AuthWithRetry : AutoRetryableService<IAuthenticationService>, IAuthenticationService
    {
        /// <summary>
        /// The base constructor calls the creator once with refreshDiscovery false, so a proxy
        /// exists before the first method call.
        /// </summary>
        public AuthWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public string GetSamAccountNameBySid(string sidString)
        {
            // Service is read inside the lambda, after the endpoint check, so the call goes to
            // whichever proxy that check left in place.
            return WithAllTheHelpICanGet(() => Service.GetSamAccountNameBySid(sidString));
        }

        public AuthResult AuthenticateOwa(CoreAuthParameters ap)
        {
            return WithAllTheHelpICanGet(() => Service.AuthenticateOwa(ap));
        }

        public bool AllowNon2FaOwaUser(CoreAuthParameters ap)
        {
            return WithAllTheHelpICanGet(() => Service.AllowNon2FaOwaUser(ap));
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap)
        {
            return WithAllTheHelpICanGet(() => Service.AuthenticateRadius(ap));
        }

        public UserProfile GetUserProfile(string username)
        {
            return WithAllTheHelpICanGet(() => Service.GetUserProfile(username));
        }

        public string Provision(string userName)
        {
            return WithAllTheHelpICanGet(() => Service.Provision(userName));
        }

        /// <summary>
        /// Void operations use the Action overload of WithAllTheHelpICanGet, which applies the same
        /// endpoint check and exception translation but returns nothing.
        /// </summary>
        public void SendSmsOtp(string username)
        {
            WithAllTheHelpICanGet(() => Service.SendSmsOtp(username));
        }

        public void EnableSmsOtps(string username)
        {
            WithAllTheHelpICanGet(() => Service.EnableSmsOtps(username));
        }

        public void DisableSmsOtps(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableSmsOtps(username));
        }

        public void EnableStaticPassword(string username, string password)
        {
            WithAllTheHelpICanGet(() => Service.EnableStaticPassword(username, password));
        }

        public void DisableStaticPassword(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableStaticPassword(username));
        }

        public void EnableSoftTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.EnableSoftTokens(username));
        }

        public void DisableSoftTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableSoftTokens(username));
        }

        public bool WelvaliaEnabled(string username)
        {
            return WithAllTheHelpICanGet(() => Service.WelvaliaEnabled(username));
        }

        /// <summary>
        /// As with the other members, exceptions other than EndpointNotFoundException and
        /// FaultException of WelvaliaFault pass to the caller unchanged.
        /// </summary>
        public void UnlockUser(string username)
        {
            WithAllTheHelpICanGet(() => Service.UnlockUser(username));
        }
    }
}
