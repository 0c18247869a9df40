/*
 * Adapts the connector's user authentication service to the IAuthenticator interface for the
 * two-factor flow. Each method first reduces the incoming username with
 * DomainHelper.ExtractUsername, then calls the singleton
 * Connector.Instance.UserAuthenticationService. The two start methods turn service exceptions
 * either into fallback factor sets or into ExternalComponent exceptions for the caller.
 * Authenticate and CheckPushChallenge instead run their service call through
 * WithAuthenticateErrorHandling, which turns any exception into a private TmpException carrying a
 * message fit for the user. Each of them catches that exception and returns a failed
 * AuthenticationResult holding the message, so these two methods report errors as results rather
 * than by throwing.
 */
using System;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class AlrilixAuthenticator : IAuthenticator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used both when the service rejects the OTP and when WithAuthenticateErrorHandling maps a
        /// generic WelvaliaException, so the user sees the same text in both cases.
        /// </summary>
        private const string GenericAuthFailedMessage = "The OTP you entered could not be authenticated. Please try again.";
        /// <summary>
        /// Used only for WelvaliaLicenseDisabledException in WithAuthenticateErrorHandling.
        /// </summary>
        private const string LicenseDisabledMessage = "The license for this installation of ALRILIX has expired or has been disabled.  Please contact your system administrator.";

        /// <summary>
        /// Calls the service's push-enabled start and returns its Start2FaResult, whose TwoFaTypes
        /// tells the caller which factors apply. SMS-credit and phone-number errors are rethrown as
        /// license and user-account exceptions, while a locked account or an unknown user returns a
        /// result instead of throwing.
        /// </summary>
        public Start2FaResult StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            // The service receives the extracted name; the original is kept only for the logs,
            // including the user-not-found message.
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}", extractedUsername, username, ip, wlComponent);
            try
            {

                var retVal = WELVALIA.Services.Connector.Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationWithPush(extractedUsername, ip, wlComponent, pushComponent);
                Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", extractedUsername, retVal.TwoFaTypes);
                return retVal;
            }
            catch (WelvaliaInsufficientSmsCredits e)
            {
                // A lack of SMS credits is reported as a license problem of the component, not as
                // a user error.
                Logger.ErrorException("Caught exception while sending SMS OTP ", e);
                throw new ExternalComponentLicenseException(e);
            }
            catch (WelvaliaMissingOrInvalidPhoneNumber e)
            {
                Logger.ErrorException("Could not send SMS OTP - no phone number ", e);
                throw new ExternalComponentUserAccountException(e);
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                // A locked or disabled account does not fail here: the result offers every factor
                // type (Application, TextMessage, HardToken, ApplicationPush) with null for the
                // other two fields, so the caller carries on to the OTP step, as the log message
                // says.
                Logger.ErrorException("User account locked, redirecting to OTP page ", e);
                return 
                    new Start2FaResult(
                        TwoFactorAuthenticationTypes.Application | TwoFactorAuthenticationTypes.TextMessage | TwoFactorAuthenticationTypes.HardToken | TwoFactorAuthenticationTypes.ApplicationPush,
                        null,
                            null);
            }
            catch (WelvaliaUserNotFoundException e)
            {
                // An unknown user is logged with the raw username and answered with None rather
                // than an exception.
                Logger.ErrorException(
                    string.Format("PLEASE LOG SUPPORT REQUEST: Unable to locate AD user using ID '{0}': ", username),
                        e);
                return new Start2FaResult(TwoFactorAuthenticationTypes.None, null, null);
            }
            catch (WelvaliaException e)
            {
                // Catches any remaining WelvaliaException, so the narrower handlers above must
                // stay ahead of it; exceptions outside the Welvalia types are not caught here and
                // pass through unchanged.
                Logger.ErrorException("Error during 2FA filter", e);
                // most generic exception
                throw new ExternalComponentException(e);
            }
        }

        /// <summary>
        /// Same flow as StartTwoFactorAuthentication but returns only the factor types, and has no
        /// SMS-credit or phone-number handlers, so those errors reach the generic Welvalia catch.
        /// </summary>
        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, WhitelistComponent wlComponent)
        {
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}", extractedUsername, username, ip, wlComponent);
            try
            {

                var retVal = WELVALIA.Services.Connector.Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationNoSend(extractedUsername, ip, wlComponent);
                // Here retVal is the factor flags themselves, not a Start2FaResult.
                Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", extractedUsername, retVal);
                return retVal;
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                Logger.ErrorException("User account locked, redirecting to OTP page ", e);
                // The same all-factors fallback as the sending variant, returned as bare flags.
                return
                    TwoFactorAuthenticationTypes.Application | TwoFactorAuthenticationTypes.TextMessage | TwoFactorAuthenticationTypes.HardToken | TwoFactorAuthenticationTypes.ApplicationPush;
            }
            catch (WelvaliaUserNotFoundException e)
            {
                Logger.ErrorException(
                    string.Format("PLEASE LOG SUPPORT REQUEST: Unable to locate AD user using ID '{0}': ", username),
                        e);
                return TwoFactorAuthenticationTypes.None;
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error during 2FA filter", e);
                // most generic exception
                throw new ExternalComponentException(e);
            }
        }

        /// <summary>
        /// Validates an OTP credential. Besides the username and credential, the service call gets
        /// the local caller and machine name from ComponentRegistrationHelper and the MRK
        /// component; its third argument is always null here.
        /// </summary>
        public AuthenticationResult Authenticate(string username, string credential, MrkComponent mrkComponent)
        {
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Authenticating an OTP for user {0} (with original username {1})", extractedUsername, username);
            try
            {
                return WithAuthenticateErrorHandling(() =>
                {
                    var usernameAndMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    var result = WELVALIA.Services.Connector.Connector.Instance.UserAuthenticationService.Authenticate(extractedUsername, credential, null, usernameAndMachineName.UserName,
                          usernameAndMachineName.MachineName, mrkComponent);
                    // The message stays empty on success. On failure it is always the generic
                    // text, so the service's reason for rejecting the OTP is not passed on.
                    Option<string> message = new None<string>();
                    if (!result.Authenticated)
                    {
                        message = new Some<string>(GenericAuthFailedMessage);
                    }
                    Logger.Debug("Authentication result for user {0}: {1}", extractedUsername, result.Authenticated);
                    return new AuthenticationResult(result.Authenticated, message);
                });
            }
            catch (TmpException e)
            {
                // Reached only through WithAuthenticateErrorHandling, so e.Message is one of its
                // three fixed strings meant for the user.
                return new AuthenticationResult(false, Option.Create(e.Message));
            }
        }

        /// <summary>
        /// Checks the state of a push challenge. The second flag of the three-argument
        /// AuthenticationResult is set only for NoChange, which marks the challenge as still
        /// pending. Declined, DoNotAskAgain and any unlisted value all give false, false.
        /// </summary>
        public AuthenticationResult CheckPushChallenge(string username, string pushChallengeId)
        {
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Checking push challenge for user {0} (with original username {1})", extractedUsername, username);
            try
            {
                return WithAuthenticateErrorHandling(() =>
                {
                    switch (
                        WELVALIA.Services.Connector.Connector.Instance.UserAuthenticationService.CheckPushChallenge(extractedUsername, pushChallengeId)
                        )
                    {
                        case PushChallengeRes.Authorized:
                            return new AuthenticationResult(true, false, new None<string>());
                        case PushChallengeRes.Declined:
                        case PushChallengeRes.DoNotAskAgain:
                            return new AuthenticationResult(false, false, new None<string>());
                        case PushChallengeRes.NoChange:
                            return new AuthenticationResult(false, true, new None<string>());
                        // Unknown enum values are treated like a decline, not as pending.
                        default:
                            return new AuthenticationResult(false, false, new None<string>());
                    }
                });
            }
            catch (TmpException e)
            {
                return new AuthenticationResult(false, false, Option.Create(e.Message));
            }
        }

        /// <summary>
        /// Runs func and converts every exception it throws into a TmpException with a message fit
        /// for the user, logging the original first. The license clause is checked before the
        /// WelvaliaException clause so that license errors get their own text. The last clause
        /// covers everything else, so only a TmpException can leave this method.
        /// </summary>
        private static ResultType WithAuthenticateErrorHandling<ResultType>(Func<ResultType> func)
        {
            try
            {
                return func();
            }
            catch (WelvaliaLicenseDisabledException e)
            {
                Logger.ErrorException("Unhandled Exception thrown", e);
                throw new TmpException(LicenseDisabledMessage);
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Unhandled Exception thrown", e);
                throw new TmpException(GenericAuthFailedMessage);
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unhandled Exception thrown", e);
                throw new TmpException("An internal server error has occurred. Please close your browser and try again.");
            }
        }

        /// <summary>
        /// Private to this class: every call to WithAuthenticateErrorHandling here sits in a try
        /// that catches it and turns it into a failed result.
        /// </summary>
        private class TmpException : Exception
        {
            internal TmpException(string message) : base(message)
            {
            }
        }
    }
}
