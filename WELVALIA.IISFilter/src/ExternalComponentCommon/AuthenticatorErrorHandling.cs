/*
 * Wraps calls into the authentication service so that failures reach the login UI only as
 * ExternalComponentException. That exception carries either the original exception message or one
 * of the fixed texts defined at the bottom of the class. Each wrapper runs its delegate once and
 * returns the result unchanged on success. On failure it logs through the shared class logger and
 * maps the exception type to a return value or a rethrow. The wrappers differ only in which
 * exception types get their own branch and in which messages are replaced by fixed text.
 */
using System;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.ExternalComponentCommon
{
    public class AuthenticatorErrorHandling
    {
        /// <summary>
        /// NLog logger named after this class and shared by all four wrappers.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Catch order matters: the specific Welvalia exceptions must come before WelvaliaException, and that
        /// before Exception, or the narrower handlers would never run.
        /// </summary>
        public static WELVALIA.Services.Interfaces.ApiDTOs.StartTwoFactorResult WithStart2FAErrorHandling(Func<WELVALIA.Services.Interfaces.ApiDTOs.StartTwoFactorResult> func)
        {
            try
            {
                // The delegate runs inside the try, so anything it throws, including from calls
                // nested inside it, goes through the handlers below.
                return func();
            }
            catch (WelvaliaUserNotFoundException e)
            {
                Logger.Error(e, "PLEASE LOG SUPPORT REQUEST: Unable to locate AD user");
                // A user missing from AD is turned into a result instead of an error. Whitelisted
                // and TwoFactorAuthEnabled are false, so ResultUtils.AllowsWithout2FA lets this
                // user in only when non-2FA users are allowed.
                return new WELVALIA.Services.Interfaces.ApiDTOs.StartTwoFactorResult
                {
                    Whitelisted = false,
                    TwoFactorAuthEnabled = false
                };
            }
            catch (WelvaliaNoContactableServerException e)
            {
                // Rethrown with the service's own message and, unlike the other branches, not
                // logged here.
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaServerVersionMismatchException e)
            {
                Logger.Error(e, "Server version mismatch exception");
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaCompatibilityMismatchException e)
            {
                Logger.Error(e, "Compatibility mismatch exception");
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaException e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                // Non-Welvalia exceptions may carry internal details, so only the fixed generic text
                // reaches the UI.
                throw new ExternalComponentException(GenericInternalServerErrorMessage);
            }
        }

        /// <summary>
        /// Generic, so each caller picks its own result type. createSilentResult is invoked only
        /// for a locked or disabled account, so that attempt is returned as an ordinary result
        /// instead of an error that names the account state.
        /// </summary>
        public static ResultType WithAuthenticateErrorHandling<ResultType>(Func<ResultType> func, Func<ResultType> createSilentResult)
        {
            try
            {
                return func();
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                Logger.Error(e, "User account locked; returning false for authentication attempt");
                return createSilentResult.Invoke();
            }
            catch (WelvaliaLicenseDisabledException e)
            {
                Logger.Error(e, "Subscription is not enabled");
                // The exception's own message is dropped and the fixed license text is shown
                // instead.
                throw new ExternalComponentException(ErrorMessageInvalidLicense);
            }
            catch (WelvaliaNoContactableServerException e)
            {
                // Passed through with the service's message and not logged, as in the start
                // wrapper.
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaServerVersionMismatchException e)
            {
                Logger.Error(e, "Server version mismatch exception");
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaCompatibilityMismatchException e)
            {
                Logger.Error(e, "Compatibility mismatch exception");
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaException e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                // Unlike the other wrappers, general Welvalia errors here are replaced by the generic
                // auth-failed text, so the UI cannot tell one credential failure from another.
                throw new ExternalComponentException(GenericAuthFailedMessage);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(GenericInternalServerErrorMessage);
            }
        }

        /// <summary>
        /// Error handling that follows a katas best practive.  Removes all sensitive/proprietary information before propogating errors back to the UI.
        /// </summary>
        public static T WithGenericErrorHandling<T>(Func<T> func)
        {
            // Only the two mismatch types have their own branch here; any other exception is
            // handled by the WelvaliaException or Exception branch, matched by its type.
            try
            {
                return func();
            }
            catch (WelvaliaServerVersionMismatchException e)
            {
                Logger.Error(e, "Server version mismatch exception");
                // Mismatch messages are logged with their own text and then passed to the UI
                // unchanged.
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaCompatibilityMismatchException e)
            {
                Logger.Error(e, "Compatibility mismatch exception");
                throw new ExternalComponentException(e.Message);
            }
            catch (WelvaliaException e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(GenericInternalServerErrorMessage);
            }
        }

        /// <summary>
        /// Only two tiers: every Welvalia message is passed through unchanged, and anything else becomes
        /// the generic message.
        /// </summary>
        public static T WithFidoErrorHandling<T>(Func<T> func)
        {
            try
            {
                // Whatever the delegate returns goes back to the caller unchanged.
                return func();
            }
            // Pass through WELVALIA exceptions since the details contain fido message 
            // specifications recommended by the server for accessibility
            catch (WelvaliaException e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unhandled Exception thrown");
                throw new ExternalComponentException(GenericInternalServerErrorMessage);
            }
        }

        /// <summary>
        /// Fixed text used by every wrapper for exceptions outside the WelvaliaException hierarchy.
        /// </summary>
        private const string GenericInternalServerErrorMessage = "An internal server error has occurred. Please try again.";

        /// <summary>
        /// Public, so code outside this class can show the same failure text.
        /// </summary>
        public const string GenericAuthFailedMessage = "The credential could not be authenticated. Please try again.";

        /// <summary>
        /// Built once, when the type is initialized, by inserting the product name into the message
        /// template.
        /// </summary>
        public static readonly string ErrorMessageInvalidLicense = string.Format("The subscription for this installation of {0} has expired or has been disabled. Please contact your system administrator.", "SOLVEREN Secure Authentication");

        private const string ErrorMessageInvalidPhoneNumber = "Invalid or missing phone number. Please contact your system administrator.";
    }
}
