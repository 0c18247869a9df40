/*
 * Wraps calls to the backend services so that any exception they raise leaves as an
 * ExternalComponentException holding text fit to show, or, for a few cases, as a quiet result
 * instead. Each wrapper runs the delegate once, and its catch clauses go from specific Welvalia
 * exception types to WelvaliaException and then to any Exception. The first clause that matches
 * wins, so new specific cases must go above the two catch-alls. The four wrappers differ only in
 * which cases they single out: starting two-factor, authenticating, generic calls and FIDO calls.
 */
using System;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.ExternalComponentCommon {
	public class AuthenticatorErrorHandling {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger ();
		/// <summary>
		/// Built once when the type is initialised; the product name is filled into the {0} slot.
		/// </summary>
		public static readonly string ErrorMessageInvalidLicense = String.Format ("The subscription for this installation of {0} has expired or has been disabled. Please contact your system administrator.", "SOLVEREN Secure Authentication");
		public const string GenericAuthFailedMessage = "The credential could not be authenticated. Please try again.";
		const string GenericInternalServerErrorMessage = "An internal server error has occurred. Please try again.";
		const string ErrorMessageInvalidPhoneNumber = "Invalid or missing phone number. Please contact your system administrator.";
		/// <summary>
		/// A missing AD user does not fail the start of two-factor; every other failure becomes an
		/// ExternalComponentException.
		/// </summary>
		public static StartTwoFactorResult WithStart2FAErrorHandling (Func<StartTwoFactorResult> func) {
			try {
				return func.Invoke ();
			} catch (WelvaliaUserNotFoundException ex) {
				Logger.Error (ex, "PLEASE LOG SUPPORT REQUEST: Unable to locate AD user");
				// Because TwoFactorAuthEnabled is false here, ResultUtils.AllowsWithout2FA lets
				// this user through when non-2FA users are allowed. Otherwise
				// ResultUtils.FilterForUi offers SMS and soft tokens instead of treating the user
				// as unknown.
				return new StartTwoFactorResult { Whitelisted = false, TwoFactorAuthEnabled = false };
			} catch (WelvaliaNoContactableServerException ex) {
				// This exception's message is passed on as is, without being logged.
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaServerVersionMismatchException ex) {
				Logger.Error (ex, "Server version mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaCompatibilityMismatchException ex) {
				Logger.Error (ex, "Compatibility mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaException ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (ex.Message);
			} catch (Exception ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				// Messages from non-Welvalia exceptions are only logged and never shown, so the UI
				// gets the generic internal-server-error text.
				throw new ExternalComponentException (GenericInternalServerErrorMessage);
			}
		}

		/// <summary>
		/// A locked or disabled account returns whatever createSilentResult builds, so the caller
		/// sees an ordinary failed result. A disabled licence maps to the fixed licence message.
		/// </summary>
		public static ResultType WithAuthenticateErrorHandling<ResultType> (Func<ResultType> func, Func<ResultType> createSilentResult) {
			try {
				return func.Invoke ();
			} catch (WelvaliaAccountLockedorDisabled ex) {
				Logger.Error (ex, "User account locked; returning false for authentication attempt");
				return createSilentResult.Invoke ();
			} catch (WelvaliaLicenseDisabledException ex) {
				Logger.Error (ex, "Subscription is not enabled");
				throw new ExternalComponentException (ErrorMessageInvalidLicense);
			} catch (WelvaliaNoContactableServerException ex) {
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaServerVersionMismatchException ex) {
				Logger.Error (ex, "Server version mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaCompatibilityMismatchException ex) {
				Logger.Error (ex, "Compatibility mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaException ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				// Unlike the other wrappers, other Welvalia failures here show the generic
				// auth-failed text rather than the exception's own message.
				throw new ExternalComponentException (GenericAuthFailedMessage);
			} catch (Exception ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (GenericInternalServerErrorMessage);
			}
		}

		/// <summary>
		/// Has no user, licence or server-contact cases; only version and compatibility mismatches
		/// get their own log text.
		/// </summary>
		public static T WithGenericErrorHandling<T> (Func<T> func) {
			try {
				return func.Invoke ();
			} catch (WelvaliaServerVersionMismatchException ex) {
				Logger.Error (ex, "Server version mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaCompatibilityMismatchException ex) {
				Logger.Error (ex, "Compatibility mismatch exception");
				throw new ExternalComponentException (ex.Message);
			} catch (WelvaliaException ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (ex.Message);
			} catch (Exception ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (GenericInternalServerErrorMessage);
			}
		}

		/// <summary>
		/// Has only two tiers: Welvalia messages are shown as is, and anything else gets the
		/// generic server-error text.
		/// </summary>
		public static T WithFidoErrorHandling<T> (Func<T> func) {
			try {
				return func.Invoke ();
			} catch (WelvaliaException ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (ex.Message);
			} catch (Exception ex) {
				Logger.Error (ex, "Unhandled Exception thrown");
				throw new ExternalComponentException (GenericInternalServerErrorMessage);
			}
		}
	}
}
