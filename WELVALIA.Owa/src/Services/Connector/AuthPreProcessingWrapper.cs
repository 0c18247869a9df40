/*
 * Lets plug-ins call an authentication service handed in at construction. The RADIUS and OWA
 * authenticate methods first fill a CoreAuthParameters from settings read through
 * Connector.Instance, keep the username as given, store a domain-free copy for the service and
 * then forward. SendSmsOtpIfRequired joins a profile lookup with a conditional send, and the
 * remaining members pass their arguments straight through.
 */
namespace WELVALIA.Services.Connector
{
    using System.ServiceModel;

    using WELVALIA.Services.Interfaces;
    using WELVALIA.Services.Interfaces.DTOs;
    using WELVALIA.Services.Interfaces.Exceptions;
    using WELVALIA.Services.Interfaces.Services;
    using WELVALIA.Services.Shared.Settings;
    using WELVALIA.Utilities;
    using WELVALIA.Utilities.Config;
    using WELVALIA.Utilities.Network;

    using LogLevel = NLog.LogLevel;

    /// <summary>
    /// Provides a simple wrapper around the IAuthenticationService allowing core operations to be invoked from the plugins
    /// </summary>
    public class AuthPreProcessingWrapper
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once in the constructor with no null check and used by every call below.
        /// </summary>
        private readonly IAuthenticationService _authService;

        public AuthPreProcessingWrapper(IAuthenticationService authenticationService)
        {
            _authService = authenticationService;
        }

        

        /// <summary>
        /// Changes the caller's parameter object in place: the per-client SMS, mobile, compound and
        /// non-2FA flags replace whatever it held, and AllowedVpnGroup is only written when the
        /// client restricts VPN access, so otherwise it keeps the caller's value.
        /// </summary>
        public AuthResult AuthenticateRadius(string clientName, string machineName, CoreAuthParameters ap)
        {
            Logger.Debug("Beginning RADIUS authentication request for client {0} from {1}", clientName, machineName);

            RadiusClientSettings client = Connector.Instance.Settings.Radius.GetClientByName(clientName, machineName);

            ap.SmsOtpAllowed = client.AuthSmsIsEnabled;
            ap.SoftTokenOtpAllowed = client.AuthMobileIsEnabled;
            ap.EnforceCompound = client.AuthCompoundIsEnabled;
            ap.Non2FactorAllowed = client.AllowNon2FaUsers;

            if (client.RestrictVpnAccess)
            {
                ap.AllowedVpnGroup = client.AllowedVpnGroup;
            }

            // The original name must be copied before the next line overwrites Username with the
            // domain-stripped form, or the original would be lost.
            ap.OriginalUsername = ap.Username;
            ap.Username = DomainHelper.ExtractUsername(ap.Username);

            try
            {
                return _authService.AuthenticateRadius(ap);
            }
            catch (WelvaliaLicenseDisabledException)
            {
                // A disabled license becomes an ordinary failed result; any other exception from
                // the service still reaches the caller.
                return AuthResult.Failure;
            }
        }

        /// <summary>
        /// Both SMS and soft-token OTPs are allowed here, and the non-2FA flag comes from the OWA
        /// settings rather than per-client settings; unlike the RADIUS path, no exception is turned
        /// into a failure.
        /// </summary>
        public AuthResult AuthenticateOwa(string username, string otp)
        {
            var au = new CoreAuthParameters(username, otp, AuthProtocolType.Plaintext, false)
            {
                SmsOtpAllowed = true,
                SoftTokenOtpAllowed = true,
            };

            au.OriginalUsername = au.Username;
            au.Username = DomainHelper.ExtractUsername(au.Username);
            au.Non2FactorAllowed = Connector.Instance.Settings.Owa.AllowNon2FaUsers;

            return _authService.AuthenticateOwa(au);
        }

        public bool AllowNon2FaOwaUser(string username)
        {
            // The OTP is empty because only the username and the non-2FA setting feed this
            // decision; the username is passed as given, without domain stripping.
            var coreAuthParameters = new CoreAuthParameters(username, "", AuthProtocolType.Plaintext, false)
            {
                Non2FactorAllowed = Connector.Instance.Settings.Owa.AllowNon2FaUsers
            };

            return _authService.AllowNon2FaOwaUser(coreAuthParameters);
        }

        public void SendSmsOtpIfRequired(string username)
        {
            var profile = GetUserProfile(username);

            // An SMS goes out only when the profile has SMS enabled and no OTP has been validated
            // yet; for example SmsEnabled true with HasOTPValidated true sends nothing.
            if (profile.SmsEnabled && !profile.HasOTPValidated)
            {
                _authService.SendSmsOtp(username);
            }
        }

        /// <summary>
        /// From here on, each member forwards to the service unchanged.
        /// </summary>
        public string GetSamAccountNameBySid(string sidString)
        {
            return _authService.GetSamAccountNameBySid(sidString);
        }

        public UserProfile GetUserProfile(string username)
        {
            return _authService.GetUserProfile(username);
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

        public void EnableStaticPassword(string username, string password)
        {
            _authService.EnableStaticPassword(username, password);
        }

        public void DisableStaticPassword(string username)
        {
            _authService.DisableStaticPassword(username);
        }

        public void EnableSoftTokens(string username)
        {
            _authService.EnableSoftTokens(username);
        }

        public void DisableSoftTokens(string username)
        {
            _authService.DisableSoftTokens(username);
        }

        public bool WelvaliaEnabled(string username)
        {
            return _authService.WelvaliaEnabled(username);
        }

        public void UnlockUser(string username)
        {
            _authService.UnlockUser(username);
        }

        /// <summary>
        /// Sends unconditionally, unlike SendSmsOtpIfRequired, which checks the profile first.
        /// </summary>
        public void SendSmsOtp(string username)
        {
            _authService.SendSmsOtp(username);
        }
    }
}
