/*
 * Implements IAuthenticator against the user authentication service reached through
 * Connector.Instance, stripping the domain from every username with DomainHelper.ExtractUsername
 * first. The two start methods map service exceptions to outcomes. Locked or disabled accounts get
 * every OTP and push type so the flow continues to the OTP page, unknown users get None, and other
 * Welvalia failures are rethrown as ExternalComponentException. Authenticate and
 * CheckPushChallenge run their service call inside WithAuthenticateErrorHandling, which turns any
 * exception into a private TmpException carrying a user-facing message. They then catch that
 * exception and return a failed AuthenticationResult instead of throwing.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using NLog;
using System;
using System.Linq;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class AlrilixAuthenticator : IAuthenticator
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Shown both when an OTP is rejected and when the service throws a non-license
        /// WelvaliaException, so the user sees the same text in both cases.
        /// </summary>
        private const String GenericAuthFailedMessage
            = "The OTP you entered could not be authenticated. Please try again.";

        private const String LicenseDisabledMessage
            = "The license for this installation of ALRILIX has expired or has been disabled.  Please contact your system administrator.";


        public Start2FaResult StartTwoFactorAuthentication(String username, String ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}",
                extractedUsername, username, ip, wlComponent);
            try
            {
                // Only this variant catches the SMS credit and phone number exceptions, matching
                // its log texts about sending an SMS OTP.
                var start2FaResult = Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationWithPush(extractedUsername, ip, wlComponent, pushComponent);
                Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", extractedUsername, start2FaResult.TwoFaTypes);
                return start2FaResult;

            }
            catch (WelvaliaInsufficientSmsCredits e)
            {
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
                // Account locked or disabled
                Logger.ErrorException("User account locked, redirecting to OTP page ", e);
                // A locked or disabled account is reported as having all four OTP and push types,
                // so the caller goes on to the OTP page as the log text says. Both remaining
                // values are null.
                return new Start2FaResult(TwoFactorAuthenticationTypes.Application
                        | TwoFactorAuthenticationTypes.TextMessage
                        | TwoFactorAuthenticationTypes.HardToken
                        | TwoFactorAuthenticationTypes.ApplicationPush, null, null);
            }
            catch (WelvaliaUserNotFoundException e)
            {
                // None tells the caller the user has no second factor; the log records the full,
                // unstripped username.
                Logger.ErrorException("PLEASE LOG SUPPORT REQUEST: Unable to locate AD user using ID '" + username + @"': ", e);
                return new Start2FaResult(TwoFactorAuthenticationTypes.None, null, null);

            }
            catch (WelvaliaException e)
            {
                // Any other WelvaliaException is wrapped in ExternalComponentException. Exceptions
                // outside the Welvalia hierarchy pass through unchanged.
                Logger.ErrorException("Error during 2FA filter", e);
                throw new ExternalComponentException(e);
            }
        }


        /// <summary>
        /// Same lookup as StartTwoFactorAuthentication but returns only the type flags and has no
        /// SMS-specific catches. Locked and not-found users map the same way.
        /// </summary>
        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(String username, String ip, WhitelistComponent wlComponent)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}",
                extractedUsername, username, ip, wlComponent);
            try
            {
                TwoFactorAuthenticationTypes authTypes = Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationNoSend(extractedUsername, ip, wlComponent);
                Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", extractedUsername, authTypes);
                return authTypes;
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                // Account locked or disabled
                Logger.ErrorException("User account locked, redirecting to OTP page ", e);
                return TwoFactorAuthenticationTypes.TextMessage
                        | TwoFactorAuthenticationTypes.Application
                        | TwoFactorAuthenticationTypes.HardToken
                        | TwoFactorAuthenticationTypes.ApplicationPush;

            }
            catch (WelvaliaUserNotFoundException e)
            {
                Logger.ErrorException("PLEASE LOG SUPPORT REQUEST: Unable to locate AD user using ID '" + username + @"': ", e);
                return TwoFactorAuthenticationTypes.None;

            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error during 2FA filter", e);
                throw new ExternalComponentException(e);
            }
        }



        public AuthenticationResult Authenticate(String username, String credential, MrkComponent mrkComponent)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Authenticating an OTP for user {0} (with original username {1})", extractedUsername, username);

            try
            {
                // Exceptions thrown inside the lambda arrive here as TmpException. The catch below
                // returns them as a failed result whose description is the exception's message.
                return WithAuthenticateErrorHandling(() =>
                {
                        // The same helper supplies the RADIUS caller identity in
                        // AuthPreProcessingWrapper.AuthenticateRadius; here both names are passed
                        // to the service with the credential.
                        ComponentRegistrationHelper.UserNameAndMachineName namesTuple = ComponentRegistrationHelper.GetUserNameAndMachineName();

                        AuthResult authResult = Connector.Instance.UserAuthenticationService.Authenticate(
                            extractedUsername, credential, null, namesTuple.UserName, namesTuple.MachineName, mrkComponent);
                        Option<string> failureMessage = new None<string>();
                        // A plain rejection always gets the generic text; other failure texts come
                        // only from exceptions.
                        if (!authResult.Authenticated)
                        {
                            failureMessage = new Some<string>(GenericAuthFailedMessage);
                        }
                        Logger.Debug("Authentication result for user {0}: {1}", extractedUsername, authResult.Authenticated);
                        return new AuthenticationResult(authResult.Authenticated, failureMessage);
                });
            }
            catch (TmpException e) { return new AuthenticationResult(false, Option.Create(e.Message)); }
        }

        public AuthenticationResult CheckPushChallenge(string username, string pushChallengeId)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Checking push challenge for user {0} (with original username {1})", extractedUsername, username);

            try
            {
                // A TmpException from this call returns PushAskAgain false along with the
                // exception's message.
                return WithAuthenticateErrorHandling(() =>
                {
                    PushChallengeRes pushChallengeRes = Connector.Instance.UserAuthenticationService.CheckPushChallenge(extractedUsername, pushChallengeId);
                    // PushAskAgain is true only for NoChange. Declined, DoNotAskAgain and any
                    // unlisted value all give a failure with PushAskAgain false and no message.
                    switch (pushChallengeRes)
                    {
                        case PushChallengeRes.Authorized:
                            return new AuthenticationResult(true, false, new None<string>()); 
                        case PushChallengeRes.Declined:
                        case PushChallengeRes.DoNotAskAgain:
                            return new AuthenticationResult(false, false, new None<string>()); 
                        case PushChallengeRes.NoChange:
                            return new AuthenticationResult(false, true, new None<string>());
                        default:
                            return new AuthenticationResult(false, false, new None<string>());
                    }
                });
            }
            catch (TmpException e) { return new AuthenticationResult(false, false, Option.Create(e.Message)); }
        }

        /// <summary>
        /// Order matters: the license catch must precede WelvaliaException, and the catch-all comes
        /// last, so each case gets its own message.
        /// </summary>
        private static ResultType WithAuthenticateErrorHandling<ResultType>(Func<ResultType> func)
        {
            // Each catch logs the original exception and replaces it with a TmpException. Its
            // message becomes the failure description in the two callers' results, so exception
            // details appear only in the log.
            try { return func(); }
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
                // Any non-Welvalia exception, including one thrown while reading the service's
                // result, gets this generic text.
                throw new TmpException("An internal server error has occurred. Please close your browser and try again.");
            }
        }
        
        /// <summary>
        /// Carries the user-facing message from WithAuthenticateErrorHandling to the catch in its
        /// two callers. Since both catch it, it does not leave this class.
        /// </summary>
        private class TmpException : Exception
        {
            internal TmpException(string message) : base(message) { }
        }

    }
}
