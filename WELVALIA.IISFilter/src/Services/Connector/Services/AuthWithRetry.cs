/*
 * Implements IAuthenticationService by handing each supported call to WithAllTheHelpICanGet from
 * the AutoRetryableService base as a lambda, so the base controls when the call on Service runs.
 * The ServiceCreator given to the constructor goes straight to the base, and this class keeps no
 * state of its own. AuthenticateOwa, AuthenticatePushChallenge, SendSmsOtp, Disable2Fa and
 * WelvaliaEnabled throw InvalidOperationException instead of forwarding, so callers using this
 * class must rely on the other members.
 */
using System;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class AuthWithRetry : AutoRetryableService<IAuthenticationService>, IAuthenticationService
    {
        public AuthWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        /// <summary>
        /// Throws on every call without reaching Service, so OWA and push-challenge authentication
        /// cannot be reached through this class.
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
            // Service is read inside the lambda, not before it, so each run of the delegate by
            // WithAllTheHelpICanGet uses whatever Service the base exposes at that moment.
            return WithAllTheHelpICanGet(() => Service.GetSamAccountNameBySid(sidString));
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string smtpAddress)
        {
            return WithAllTheHelpICanGet(() => Service.GetSamAccountNameByPrimarySmtpAddress(smtpAddress));
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap)
        {
            return WithAllTheHelpICanGet(() => Service.AuthenticateRadius(ap));
        }

        public UserProfile GetUserProfile(string username)
        {
            return WithAllTheHelpICanGet(() => Service.GetUserProfile(username));
        }

        public UserProfile GetUserProfileByGuid(string userGuid)
        {
            return WithAllTheHelpICanGet(() => Service.GetUserProfileByGuid(userGuid));
        }

        public string Provision(string userName)
        {
            return WithAllTheHelpICanGet(() => Service.Provision(userName));
        }

        /// <summary>
        /// Throws InvalidOperationException without reaching Service, while the SMS enable and
        /// disable toggles below do forward.
        /// </summary>
        public void SendSmsOtp(string username)
        {
            throw new InvalidOperationException();
        }

        public void EnableSmsOtps(string username)
        {
            // The lambda returns nothing, so this binds to the WithAllTheHelpICanGet overload that
            // takes a delegate with no result.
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

        /// <summary>
        /// Disable2Fa and WelvaliaEnabled both throw InvalidOperationException here, so only the
        /// per-method toggles are reachable through this client.
        /// </summary>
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
