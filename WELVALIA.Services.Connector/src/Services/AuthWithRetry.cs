/*
 * Implements IAuthenticationService by forwarding calls to a service instance managed by
 * AutoRetryableService. Each supported method wraps its call in a lambda and hands it to the
 * inherited WithAllTheHelpICanGet. That method receives the work rather than its result, so it
 * controls when the call runs and against which Service. The constructor only passes the creator
 * delegate to the base class; in ClientBindings that delegate is
 * WelvaliaServiceFinder.FindService<IAuthenticationService>.
 */
using System;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class AuthWithRetry : AutoRetryableService<IAuthenticationService>, IAuthenticationService
    {
        public AuthWithRetry(ServiceCreator createServiceFunction)
            : base(createServiceFunction)
        {
        }

        /// <summary>
        /// This proxy does not forward Owa, push challenge, SMS sending, Disable2Fa or
        /// WelvaliaEnabled; those always throw InvalidOperationException.
        /// </summary>
        public AuthResult AuthenticateOwa(CoreAuthParameters ap)
        {
            throw new InvalidOperationException();
        }

        public AuthResult AuthenticatePushChallenge(CoreAuthParameters ap)
        {
            throw new InvalidOperationException();
        }

        public string GetSamAccountNameBySid(string sidString)
        {
            // Service is read inside the lambda, so it is fetched each time the base class invokes
            // the lambda rather than when the lambda is built; the argument is captured by the
            // closure.
            return WithAllTheHelpICanGet(() => Service.GetSamAccountNameBySid(sidString));
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string smtpAddress)
        {
            return WithAllTheHelpICanGet(() => Service.GetSamAccountNameByPrimarySmtpAddress(smtpAddress));
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap)
        {
            // When this wrapper is the bound IAuthenticationService,
            // AuthPreProcessingWrapper.AuthenticateRadius ends up here with the parameters it has
            // already filled in.
            return WithAllTheHelpICanGet(() => Service.AuthenticateRadius(ap));
        }

        public UserProfile GetUserProfile(string username)
        {
            // The explicit type argument matches the one that would be inferred; the other
            // value-returning methods rely on inference from the lambda.
            return WithAllTheHelpICanGet<UserProfile>(() => Service.GetUserProfile(username));
        }

        public UserProfile GetUserProfileByGuid(string userGuid)
        {
            return WithAllTheHelpICanGet<UserProfile>(() => Service.GetUserProfileByGuid(userGuid));
        }

        public string Provision(string userName)
        {
            return WithAllTheHelpICanGet(() => Service.Provision(userName));
        }

        public void SendSmsOtp(string username)
        {
            throw new InvalidOperationException();
        }

        public void EnableSmsOtps(string username)
        {
            // A call that returns nothing cannot convert to a value-returning delegate, so these
            // statements use the non-returning overload of WithAllTheHelpICanGet.
            WithAllTheHelpICanGet(() => Service.EnableSmsOtps(username));
        }

        public void DisableSmsOtps(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableSmsOtps(username));
        }

        public void EnableSoftTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.EnableSoftTokens(username));
        }

        public void DisableSoftTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableSoftTokens(username));
        }

        public void EnableSoftTokensPush(string username)
        {
            WithAllTheHelpICanGet(() => Service.EnableSoftTokensPush(username));
        }

        public void DisableSoftTokensPush(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableSoftTokensPush(username));
        }

        public void EnableHardTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.EnableHardTokens(username));
        }

        public void DisableHardTokens(string username)
        {
            WithAllTheHelpICanGet(() => Service.DisableHardTokens(username));
        }

        public void Disable2Fa(string username)
        {
            throw new InvalidOperationException();
        }

        public bool WelvaliaEnabled(string username)
        {
            throw new InvalidOperationException();
        }

        public void UnlockUser(string username)
        {
            WithAllTheHelpICanGet(() => Service.UnlockUser(username));
        }
    }
}
