/*
 * Holds two helpers on the connector side. AuthPreProcessingWrapper sits in front of an
 * IAuthenticationService. For RADIUS, it fills the caller's CoreAuthParameters from the settings
 * of the matching client, reduces the username and stamps the caller and machine identity before
 * forwarding. Its other methods pass straight through to the service. Server holds the host, port
 * and state of one service endpoint, and whether it is alive depends only on whether an exception
 * has been recorded.
 */
using System;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class AuthPreProcessingWrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        readonly WELVALIA.Services.Interfaces.Services.IAuthenticationService _authService;

        /// <summary>
        /// The wrapper keeps only this reference and adds error handling only in
        /// AuthenticateRadius.
        /// </summary>
        public AuthPreProcessingWrapper(WELVALIA.Services.Interfaces.Services.IAuthenticationService authenticationService) {
            _authService = authenticationService;
        }
        /// <summary>
        /// Changes ap in place, so after the call the caller's object holds the filled-in values as
        /// well as the username changes.
        /// </summary>
        public AuthResult AuthenticateRadius(string clientName, WELVALIA.Services.Shared.Settings.RadiusServerSettings radiusServerSettings, WELVALIA.Services.Interfaces.DTOs.CoreAuthParameters ap)
        {
            Logger.Debug("Beginning RADIUS authentication request for client {0} from {1}", clientName, radiusServerSettings.SettingsKey);

            // Clients are matched by an exact, case-sensitive comparison of ClientName.
            var radiusClientSettings = radiusServerSettings.Clients.Find(s => s.ClientName == clientName);
            // Each factor flag on ap is overwritten from the client settings, so any values the
            // caller set earlier are replaced.
            ap.SmsOtpAllowed = radiusClientSettings.AuthSmsIsEnabled;
            ap.RequestSmsOtpAllowed = radiusClientSettings.RequestSmsIsEnabled;
            ap.SoftTokenOtpAllowed = radiusClientSettings.AuthMobileIsEnabled;
            ap.SoftTokenPushAllowed = radiusClientSettings.AuthMobilePushIsEnabled;
            ap.HardTokenOtpAllowed = radiusClientSettings.AuthHardTokenIsEnabled;
            ap.EnforceMobileCompound = radiusClientSettings.AuthMobileCompoundIsEnabled;
            ap.EnforceHardTokenCompound = radiusClientSettings.AuthHardTokenCompoundIsEnabled;
            ap.Non2FactorAllowed = radiusClientSettings.AllowNon2FaUsers;
            // AllowedVpnGroup is assigned only when the client restricts VPN access; otherwise
            // whatever ap already held is left as it was.
            if (radiusClientSettings.RestrictVpnAccess) {
                ap.AllowedVpnGroup = radiusClientSettings.AllowedVpnGroup;
            }
            ap.SkipFistFactorValidation = radiusClientSettings.SkipFistFactorValidation;
            ap.UseRadiusChallenge = radiusClientSettings.UseRadiusChallenge;

            // Must run before the next line: the raw name is saved first and Username is then
            // replaced by its extracted form. Swapping the two would store the extracted name in
            // both fields.
            ap.OriginalUsername = ap.Username;
            ap.Username = WELVALIA.Utilities.Network.DomainHelper.ExtractUsername(ap.Username);
            // The caller and machine identity come from the local component registration, not from
            // the RADIUS request.
            var usernameAndMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
            ap.RadiusCallerName = usernameAndMachineName.UserName;
            ap.RadiusMachineName = usernameAndMachineName.MachineName;
            ap.MrkComponent = WELVALIA.Services.Interfaces.MrkComponent.RADIUS;
            try
            {
                return _authService.AuthenticateRadius(ap);
            }
            catch (WELVALIA.Services.Interfaces.Exceptions.WelvaliaLicenseDisabledException)
            {
                // A disabled license yields AuthResult.Failure rather than an exception; any other
                // exception from the service reaches the caller.
                return AuthResult.Failure;
            }
        }

        /// <summary>
        /// From here on each method forwards its argument unchanged, with no username extraction or
        /// error handling.
        /// </summary>
        public string GetSamAccountNameBySid(string sidString) {
            return _authService.GetSamAccountNameBySid(sidString);
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string primarySmtpAddress) {
            return _authService.GetSamAccountNameByPrimarySmtpAddress(primarySmtpAddress);
        }

        public UserProfile GetUserProfile(string username) {
            return _authService.GetUserProfile(username);
        }
        public UserProfile GetUserProfileByGuid(string userGuid) {
            return _authService.GetUserProfileByGuid(userGuid);
        }

        public string Provision(string userName) {
            return _authService.Provision(userName);
        }

        public void EnableSmsOtps(string username) {
            _authService.EnableSmsOtps(username);
        }
        public void DisableSmsOtps(string username) {
            _authService.DisableSmsOtps(username);
        }
        public void EnableSoftTokens(string username) {
            _authService.EnableSoftTokens(username);
        }
        public void DisableSoftTokens(string username) {
            _authService.DisableSoftTokens(username);
        }
        public void EnableSoftTokensPush(string username) {
            _authService.EnableSoftTokensPush(username);
        }
        public void DisableSoftTokensPush(string username) {
            _authService.DisableSoftTokensPush(username);
        }
        public void UnlockUser(string username) {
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

    /// <summary>
    /// Describes one service endpoint by host and port, with a version, an active flag and the last
    /// connection error.
    /// </summary>
    public class Server
    {
        /// <summary>
        /// Starts as None, so a new Server is alive. SetException is the only writer and nothing in
        /// this class resets it, so once an exception is recorded, IsAlive stays false for this
        /// instance.
        /// </summary>
        private Option<Exception> _exception = new None<Exception>();

        public string Hostname { get; private set; }
        public ushort Port { get; private set; }
        public string Version { get; set; }
        public bool IsActive { get; set; }

        public Option<Exception> ConnectionException { get { return _exception; } }

        public void SetException(Exception ex) {
            _exception = new Some<Exception>(ex);
        }
        public bool IsAlive {
            get { return !_exception.HasValue; }
        }

        /// <summary>
        /// Port is a ushort, so it ranges from 0 to 65535. A new server starts inactive, with
        /// Version and IsActive left for callers to set.
        /// </summary>
        public Server(string hostname, ushort port) {
            Hostname = hostname;
            Port = port;
            IsActive = false;
        }
    }

}
