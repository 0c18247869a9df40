/*
 * Prepares RADIUS authentication requests before handing them to IAuthenticationService.
 * AuthenticateRadius looks up the calling client in the RADIUS server settings and copies that
 * client's allowed factors and policy flags onto the supplied CoreAuthParameters. It then
 * normalizes the username, stamps the caller identity and component, and passes the parameters to
 * the injected service. The parameters object is changed in place, so the caller sees every field
 * set here after the call returns. The other public methods pass their argument to the same
 * service unchanged.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Settings;
using NLog;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Services.Connector
{
    public class AuthPreProcessingWrapper
    {
        /// <summary>
        /// Every method delegates to this service; the constructor stores it without checking for
        /// null.
        /// </summary>
        private readonly IAuthenticationService _authService;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        public AuthPreProcessingWrapper(IAuthenticationService authenticationService)
        {
            _authService = authenticationService;
        }


        public AuthResult AuthenticateRadius(string clientName, RadiusServerSettings radiusServerSettings, CoreAuthParameters ap)
        {
            Logger.Debug("Beginning RADIUS authentication request for client {0} from {1}", clientName, radiusServerSettings.SettingsKey);
            // clientName must match the ClientName of an entry in radiusServerSettings.Clients,
            // because every flag below is read from that entry.
            var devInfo = radiusServerSettings.Clients.Find(s => s.ClientName == clientName);

            ap.SmsOtpAllowed = devInfo.AuthSmsIsEnabled;
            ap.RequestSmsOtpAllowed = devInfo.RequestSmsIsEnabled;
            ap.SoftTokenOtpAllowed = devInfo.AuthMobileIsEnabled;
            ap.SoftTokenPushAllowed = devInfo.AuthMobilePushIsEnabled;
            ap.HardTokenOtpAllowed = devInfo.AuthHardTokenIsEnabled;
            ap.EnforceMobileCompound = devInfo.AuthMobileCompoundIsEnabled;
            ap.EnforceHardTokenCompound = devInfo.AuthHardTokenCompoundIsEnabled;
            ap.Non2FactorAllowed = devInfo.AllowNon2FaUsers;
            // The VPN group is only written when the client restricts VPN access; otherwise
            // AllowedVpnGroup keeps whatever value ap already carried.
            if (devInfo.RestrictVpnAccess)
                ap.AllowedVpnGroup = devInfo.AllowedVpnGroup;
            ap.SkipFistFactorValidation = devInfo.SkipFistFactorValidation;
            ap.UseRadiusChallenge = devInfo.UseRadiusChallenge;

            // The username as received is saved before it is replaced by what
            // DomainHelper.ExtractUsername returns, so the unmodified form stays available on ap.
            ap.OriginalUsername = ap.Username;
            ap.Username = DomainHelper.ExtractUsername(ap.Username);

            // Caller and machine names come from ComponentRegistrationHelper rather than from the
            // request, and MrkComponent tags the request as coming from the RADIUS component.
            var userNameAndMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
            ap.RadiusCallerName = userNameAndMachineName.UserName;
            ap.RadiusMachineName = userNameAndMachineName.MachineName;
            ap.MrkComponent = MrkComponent.Radius;

            try
            {
                // A WelvaliaLicenseDisabledException becomes AuthResult.Failure, so a disabled
                // license rejects the login instead of throwing; any other exception propagates to
                // the caller.
                return _authService.AuthenticateRadius(ap);
            }
            catch (WelvaliaLicenseDisabledException)
            {
                return AuthResult.Failure;
            }
        }

        /// <summary>
        /// These methods, down to EnableHardTokens, do no preprocessing: each passes its argument
        /// straight to the service and returns its result, if any.
        /// </summary>
        public string GetSamAccountNameBySid(string sidString)
        {
            return _authService.GetSamAccountNameBySid(sidString);
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string primarySmtpAddress)
        {
            return _authService.GetSamAccountNameByPrimarySmtpAddress(primarySmtpAddress);
        }

        public UserProfile GetUserProfile(string username)
        {
            return _authService.GetUserProfile(username);
        }

        public UserProfile GetUserProfileByGuid(string userGuid)
        {
            return _authService.GetUserProfileByGuid(userGuid);
        }

        public string Provision(string userName)
        {
            return _authService.Provision(userName);
        }

        public void EnableSmsOtps(string username)
        {
            _authService.EnableSmsOtps(username);
        }

        public void DisableSmsOtps(string username)
        {
            _authService.DisableSmsOtps(username);
        }

        public void EnableSoftTokens(string username)
        {
            _authService.EnableSoftTokens(username);
        }

        public void DisableSoftTokens(string username)
        {
            _authService.DisableSoftTokens(username);
        }

        public void EnableSoftTokensPush(string username)
        {
            _authService.EnableSoftTokensPush(username);
        }

        public void DisableSoftTokensPush(string username)
        {
            _authService.DisableSoftTokensPush(username);
        }

        public void UnlockUser(string username)
        {
            _authService.UnlockUser(username);
        }

        public void DisableHardTokens(string username)
        {
            _authService.DisableHardTokens(username);
        }

        public void EnableHardTokens(string username)
        {
            _authService.EnableHardTokens(username);
        }
    }
}
