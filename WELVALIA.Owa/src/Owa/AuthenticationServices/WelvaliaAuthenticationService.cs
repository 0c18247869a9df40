using System;
using WELVALIA.Utilities.Collections;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.Statistics.Auth;
using WELVALIA.Utilities.Network;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Owa.AuthenticationServices
{
    /// <summary>
    /// Concrete class for authentication service using the WELVALIA authentication service
    /// </summary>
    public class WelvaliaAuthenticationService : IOwaAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string GenericAuthFailedMessage = "The OTP you entered could not be authenticated. Please try again.";
        private const string LicenseDisabledMessage = "The license for this installation of ALRILIX has expired or has been disabled.  Please contact your system administrator.";
        /// <summary>
        /// Set on each failure path and read back through GetLastFailureDescription. It stays at
        /// its last value between calls.
        /// </summary>
        private Option<String> _lastFailureDescription;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelvaliaAuthenticationService"/> class.
        /// </summary>
        public WelvaliaAuthenticationService()
        {
            Logger.Debug("WELVALIAAuthentication service initilized.");
            Logger.Debug("Settings object is valid {0}", Connector.Instance.Settings == null == false);
            
        }


        /// <summary>
        ///  Authenticates a user using the username and credential provied. The credentials are at the moment only
        ///  re-routed to the registered authentication service.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="otp">The OTP</param>
        /// <returns>True only if the user has authenticated. False otherwise</returns>
        public bool Authenticate(string username, string otp)
        {
            // The full username goes to the authentication service. Only the extracted form is
            // reported to statistics.
            string originalUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Authenticating an OTP for user {0} (with original username {1}", username, originalUsername);
            try
            {
                // Any exception from here, or from SendEvent below, is handled by the catches. In
                // that case the method returns false even if the service had authenticated the
                // user.
                AuthResult result = Connector.Instance.AuthenticationService.AuthenticateOwa(username, otp);
                if (!result.Authenticated)
                {
                    _lastFailureDescription = new Some<string>(GenericAuthFailedMessage);
                }

                // Reported for both success and failure. It is only reported when the service call
                // itself returned.
                Connector.Instance.StatisticsService.SendEvent(new UserAuthenticationEvent(Endpoints.Owa, originalUsername, result.Authenticated));
                return result.Authenticated;
            }catch (WelvaliaLicenseDisabledException)
            {
                // A disabled license gets its own message and is not logged.
                _lastFailureDescription = Option.Create(LicenseDisabledMessage);
            }
            catch (WelvaliaException e)
            {
                Logger.Error("Unhandled Exception thrown. Message {0}", e.Message);
                _lastFailureDescription = Option.Create(GenericAuthFailedMessage);
            }
            catch (Exception e)
            {
                Logger.Error("Unhandled Exception thrown. Message {0}", e.Message);
                _lastFailureDescription = Option.Create("An internal server error has occcurred");
            }

            // Reached only after one of the handlers above has stored a failure description.
            return false;
        }

        /// <summary>
        /// Gets the description of the failure in the last authentication
        /// </summary>
        /// <value>A <see cref="string"/></value>
        public string GetLastFailureDescription
        {
            get
            {
                // Falls back to the generic OTP message when the stored option holds no value.
                return _lastFailureDescription.GetOrElse(() => GenericAuthFailedMessage);
            }
        }
    }
}
