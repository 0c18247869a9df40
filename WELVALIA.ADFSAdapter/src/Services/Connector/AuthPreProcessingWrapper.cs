/*
 * Sits in front of an IAuthenticationService. AuthenticateRadius fills the caller's
 * CoreAuthParameters from the named RADIUS client's settings and this process's identity, then
 * delegates to the service. Every other method passes its argument straight through. The ap object
 * is changed in place, so the caller sees the stripped Username and the added fields after the
 * call.
 */
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.DTOs;
using System;
using WELVALIA.Services.Shared.Settings;
using NLog;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Services.Connector
{
    public class AuthPreProcessingWrapper
    {

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IAuthenticationService _authService;

        public AuthPreProcessingWrapper(IAuthenticationService authenticationService)
        {
            _authService = authenticationService;
        }


        public AuthResult AuthenticateRadius(String clientName, RadiusServerSettings radiusServerSettings, CoreAuthParameters ap)
        {

            Logger.Debug("Beginning RADIUS authentication request for client {0} from {1}", clientName, radiusServerSettings.SettingsKey);

            // clientName must match a configured client exactly, with an ordinal, case-sensitive
            // comparison. Otherwise Find returns null and the assignments below throw.
            var clientSettings = radiusServerSettings.Clients.Find(s => s.ClientName == clientName);

            // Each allowed method and compound-enforcement flag is copied from the client
            // settings, overwriting whatever the caller had set.
            ap.SmsOtpAllowed = clientSettings.AuthSmsIsEnabled;
            ap.RequestSmsOtpAllowed = clientSettings.RequestSmsIsEnabled;
            ap.SoftTokenOtpAllowed = clientSettings.AuthMobileIsEnabled;
            ap.SoftTokenPushAllowed = clientSettings.AuthMobilePushIsEnabled;
            ap.HardTokenOtpAllowed = clientSettings.AuthHardTokenIsEnabled;
            ap.EnforceMobileCompound = clientSettings.AuthMobileCompoundIsEnabled;
            ap.EnforceHardTokenCompound = clientSettings.AuthHardTokenCompoundIsEnabled;

            ap.Non2FactorAllowed = clientSettings.AllowNon2FaUsers;
            // AllowedVpnGroup is written only when restriction is on. Otherwise ap keeps whatever
            // group it already had.
            if (clientSettings.RestrictVpnAccess)
            {
                ap.AllowedVpnGroup = clientSettings.AllowedVpnGroup;
            }
            ap.SkipFistFactorValidation = clientSettings.SkipFistFactorValidation;
            ap.UseRadiusChallenge = clientSettings.UseRadiusChallenge;



            // Must run before the next line, or OriginalUsername would hold the already-stripped
            // name. For the same reason, passing the same ap in twice saves the stripped name.
            ap.OriginalUsername = ap.Username;
            ap.Username = DomainHelper.ExtractUsername(ap.Username);


            ComponentRegistrationHelper.UserNameAndMachineName namesTuple = ComponentRegistrationHelper.GetUserNameAndMachineName();

            // Recorded as the RADIUS caller identity; AlrilixAuthenticator.Authenticate gets its
            // names from the same helper.
            ap.RadiusCallerName = namesTuple.UserName;
            ap.RadiusMachineName = namesTuple.MachineName;

            // Marks any MRK use in this request as coming from RADIUS.
            ap.MrkComponent = MrkComponent.RADIUS;

            try
            {
                return _authService.AuthenticateRadius(ap);
            }
            catch (WelvaliaLicenseDisabledException)
            {
                // A disabled license becomes a plain failed result instead of an exception. Other
                // exceptions from the service reach the caller.
                return AuthResult.Failure;
            }

        }


        /// <summary>
        /// These forwarding methods call the wrapped service unchanged, with no username stripping
        /// or error handling.
        /// </summary>
        public String GetSamAccountNameBySid(String sidString)
        {
            return _authService.GetSamAccountNameBySid(sidString);
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string primarySmtpAddress)
        {
            return _authService.GetSamAccountNameByPrimarySmtpAddress(primarySmtpAddress);
        }

        public UserProfile GetUserProfile(String username)
        {
            return _authService.GetUserProfile(username);
        }

        public UserProfile GetUserProfileByGuid(String userGuid)
        {
            return _authService.GetUserProfileByGuid(userGuid);
        }

        public String Provision(String userName)
        {
            return _authService.Provision(userName);
        }

        public void EnableSmsOtps(String username)
        {
            _authService.EnableSmsOtps(username);
        }

        public void DisableSmsOtps(String username)
        {
            _authService.DisableSmsOtps(username);
        }

        public void EnableSoftTokens(String username)
        {
            _authService.EnableSoftTokens(username);
        }

        public void DisableSoftTokens(String username)
        {
            _authService.DisableSoftTokens(username);
        }

        public void EnableSoftTokensPush(String username)
        {
            _authService.EnableSoftTokensPush(username);
        }

        public void DisableSoftTokensPush(String username)
        {
            _authService.DisableSoftTokensPush(username);
        }

        public void UnlockUser(String username)
        {
            _authService.UnlockUser(username);
        }

        public void DisableHardTokens(String username)
        {
            _authService.DisableHardTokens(username);
        }

        public void EnableHardTokens(String username)
        {
            _authService.EnableHardTokens(username);
        }

    }
}
