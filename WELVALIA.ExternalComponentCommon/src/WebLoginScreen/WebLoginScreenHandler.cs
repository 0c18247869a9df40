/*
 * Dispatches one web login screen request to a handler chosen by the method name the page sends,
 * and returns that handler's result. The handlers call the authenticator and pass most results
 * through ResultUtils.FilterForUi. The session carries state between requests.
 * StartTwoFactorAuthentication stores the push challenge id that CheckPushChallenge reads later. A
 * successful Authenticate, CheckPushChallenge or MakeAssertion can store the self-enrollment key
 * that SelfEnroll reads. Host actions such as logging in, session storage, user IP, component type
 * and preferred languages all go through the callbacks object.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Translations;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.ExternalComponentCommon.TFA;
using NLog;
using WELVALIA.Constants;

namespace WELVALIA.ExternalComponentCommon.WebLoginScreen {
	/// <summary>
	/// Handles one login page request. It keeps the push challenge id and self-enrollment key in
	/// the session so they never go to the browser.
	/// </summary>
	public class WebLoginScreenHandler {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger ();
		static readonly string sessionDataKey_PushChallengeId = "ESETSECAUTH_pushChallengeId";
		static readonly string sessionDataKey_SelfEnrollmentKey = "ESETSECAUTH_selfEnrollmentKey";
		/// <summary>
		/// Static, so one instance is built when the type is first used and is shared by every
		/// handler.
		/// </summary>
		private static readonly CustomizationImage customLogo = new CustomizationImage(WELVALIAConstants.CustomizationFile_Logo);

		private UserAndRealm user;
		private ParamsFromUi paramsFromUi;
		private IAuthenticator authenticator;
		private IWebLoginScreenHandlerCallbacks callbacks;

		public WebLoginScreenHandler (UserAndRealm user, ParamsFromUi paramsFromUi, IAuthenticator authenticator, IWebLoginScreenHandlerCallbacks callbacks) {
			this.user = user;
			this.paramsFromUi = paramsFromUi;
			this.authenticator = authenticator;
			this.callbacks = callbacks;
		}

		/// <summary>
		/// Returns object so that any handler's result type can go back to the host. Every failure
		/// leaves this method as an ExternalComponentException.
		/// </summary>
		public object HandleRequest () {
			try {
				Logger.Trace ("Handling web login screen request");
				Logger.Trace ("User: {0}", user);
				Logger.Trace ("Method: {0} (user: {1})", paramsFromUi.GetMethod (), user);
				switch (paramsFromUi.GetMethod ()) {
					case "StartTwoFactorAuthentication":
						return StartTwoFactorAuthentication ();
					case "Authenticate":
						return Authenticate ();
					case "CheckPushChallenge":
						return CheckPushChallenge ();
					case "MakeAssertion":
						return MakeAssertion ();
                    case "MakeCredentialOptions":
                        return MakeCredentialOptions();
                    case "SelfEnroll":
						return SelfEnroll ();
                    case "CheckPhoneNumber":
                        return CheckPhoneNumber();
                    case "GetResources":
						return GetResources ();
				}
				Logger.Trace ("Invalid method: {0}", paramsFromUi.GetMethod ());
				// Unknown methods fall into the catch below and reach the page as the generic
				// internal error.
				throw new Exception ("Invalid method: " + paramsFromUi.GetMethod ());
			} catch (ExternalComponentException ex) {
				// Rethrown unchanged, keeping its own message, while the catch below replaces
				// every other exception type.
				Logger.Error (ex, "ExternalComponentException thrown while handling web login screen request");
				throw;
			} catch (Exception ex) {
				Logger.Error (ex, "Exception thrown while handling web login screen request");
				// Any exception that is not an ExternalComponentException is replaced by a generic
				// message so internal details are not shown.
				throw new ExternalComponentException ("An internal server error has occurred. Please try again.");
			}
		}

		StartTwoFactorResult StartTwoFactorAuthentication () {
			// Each flag defaults to false when the page omits it.
			var isConfirmingEnrollment = paramsFromUi.GetParam ("confirmingEnrollment", false);
			var sendSms = paramsFromUi.GetParam ("sendSms", false);
			var sendPush = paramsFromUi.GetParam ("sendPush", false);
			// Settings are fetched through the registration getter each time; Value throws if
			// Enabled is null.
			var componentEnabled = GetComponentSettings ().Enabled.Value;
			Logger.Trace ("Component enabled: {0}", componentEnabled);
			if (!componentEnabled) {
				Logger.Debug ("Component disabled - logging in (user: {0})", user);
				callbacks.LogIn ();
				return ResultUtils.CreateResultWithout2FA ();
			}
			string ip = callbacks.GetUserIp ();
			Logger.Trace ("IP: {0} (user: {1})", ip, user);
			Logger.Trace ("Starting 2FA (user: {0})", user);
			// The page's SMS and push flags, the component type and the enrollment-confirmation
			// flag are all forwarded. Whether anything is actually sent is left to the
			// authenticator.
			StartTwoFactorResult result = authenticator.StartTwoFactorAuthentication (user, ip, sendSms, sendPush, callbacks.GetComponentType (), isConfirmingEnrollment);
			// Logging in here does not end the method: the session keys are still reset and the
			// filtered result returned.
			if (ResultUtils.AllowsWithout2FA (result, GetComponentSettings ().AllowNon2FaUsers.Value)) {
				Logger.Debug ("Allowed, logging in (user: {0})", user);
				callbacks.LogIn ();
			}
			Logger.Trace ("Removing push challenge id (user: {0})", user);
			// Any previous challenge id is cleared first, so a stale id cannot be checked after a
			// restart.
			callbacks.RemoveSessionValue (sessionDataKey_PushChallengeId);
			// A challenge id is stored only when push is among the successful 2FA types. If
			// SuccessfulTwoFaTypes is null, nothing is stored, and a later CheckPushChallenge
			// throws the session-expired error.
			if (result.SuccessfulTwoFaTypes != null && result.SuccessfulTwoFaTypes.SoftTokensPush) {
				Logger.Trace ("Setting push challenge id (user: {0})", user);
				callbacks.SetSessionValue (sessionDataKey_PushChallengeId, result.PushChallengeId);
			}
			Logger.Trace ("Removing self-enrollment key (user: {0})", user);
			// Clearing the key here means a key left from an earlier verification in this session
			// cannot reach SelfEnroll after 2FA restarts.
			callbacks.RemoveSessionValue (sessionDataKey_SelfEnrollmentKey);
			return ResultUtils.FilterForUi (result, GetComponentSettings ().AllowNon2FaUsers.Value, false);
		}

		AuthResult Authenticate () {
			// A missing otp is passed on as null, and the authenticator decides the outcome.
			var otp = paramsFromUi.GetParam<string> ("otp", null);
			var generateSelfEnrollmentKey = paramsFromUi.GetParam ("generateSelfEnrollmentKey", false);

			Logger.Trace ("Authenticating, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
			AuthResult result = authenticator.Authenticate (user, otp, callbacks.GetComponentType (), generateSelfEnrollmentKey);
			if (result.Authenticated) {
				// Depending on the flag, this either stores the key or logs in. The filtered
				// result is returned in both cases.
				HandleAuthenticated (generateSelfEnrollmentKey, result.SelfEnrollmentKey);
			}

			return ResultUtils.FilterForUi (result);
		}

		PushChallengeResult CheckPushChallenge () {
			var generateSelfEnrollmentKey = paramsFromUi.GetParam ("generateSelfEnrollmentKey", false);
			// The id comes only from the session, never from page parameters, so the browser
			// cannot pick which challenge is checked.
			var pushChallengeId = callbacks.GetSessionValue (sessionDataKey_PushChallengeId);
			// A missing id means StartTwoFactorAuthentication did not run in this session or the
			// session expired.
			if (pushChallengeId == null) {
				Logger.Trace ("Unable to get pushChallengeId from session (user: {0})", user);
				throw new ExternalComponentException ("Your session has expired.");
			}

			Logger.Trace ("Checking push challenge, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
			PushChallengeResult result = authenticator.CheckPushChallenge (user, pushChallengeId, callbacks.GetComponentType (), generateSelfEnrollmentKey);
			Logger.Trace ("Push result: {0} (user: {1})", result.Result, user);

			// Any result other than Authorized leaves the session untouched. The stored id stays,
			// so the page can call this method again to poll.
			if (result.Result == PushChallengeRes.Authorized) {
				HandleAuthenticated (generateSelfEnrollmentKey, result.SelfEnrollmentKey);
			}

			return ResultUtils.FilterForUi (result);
		}

		AuthResult MakeAssertion () {
			var clientResponse = paramsFromUi.GetParam<string> ("clientResponse", null);
            var generateSelfEnrollmentKey = paramsFromUi.GetParam("generateSelfEnrollmentKey", false);
            Logger.Trace("Make FIDO assertion, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
            AuthResult authResult = authenticator.MakeAssertion(user, clientResponse, callbacks.GetComponentType(), generateSelfEnrollmentKey);
			if (authResult.Authenticated) {
				HandleAuthenticated (generateSelfEnrollmentKey, authResult.SelfEnrollmentKey);
			}
            return ResultUtils.FilterForUi(authResult);
        }

        string MakeCredentialOptions()
        {
            Logger.Trace("Make FIDO credential options (user: {0})", user);
            // The authenticator's string is returned as is, without FilterForUi, and null is
            // passed as the second argument.
            return authenticator.MakeCredentialOptions(user, null, callbacks.GetComponentType());
        }

        SelfEnrollment_Result SelfEnroll () {
            var userInput = paramsFromUi.GetParam<SelfEnrollment_UserInput>("userInput", null);
            Logger.Trace ("Self-enrollment (user: {0})", user);
			// Null unless a verification in this session ran with generateSelfEnrollmentKey. Even
			// then it is still passed on, and the log records only whether a key exists.
			string selfEnrollmentKey = callbacks.GetSessionValue (sessionDataKey_SelfEnrollmentKey);
			Logger.Trace ("Self-enrollment, self-enrollment key provided: {0} (user: {1})", selfEnrollmentKey != null, user);
            return ResultUtils.FilterForUi(authenticator.SelfEnroll(user, selfEnrollmentKey, userInput, callbacks.GetComponentType()));
        }

        /// <summary>
        /// Needs neither the user nor the session. The authenticator's result is returned without
        /// FilterForUi.
        /// </summary>
        PhoneNumberResult CheckPhoneNumber()
        {
            var phoneNumber = paramsFromUi.GetParam<string>("phoneNumber", null);
            var twoLetterIsoRegionName = paramsFromUi.GetParam<string>("twoLetterIsoRegionName", null);
            return authenticator.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName);
        }

		object GetResources () {
			Strings langStrings = new Strings();
			// Strings are loaded from this assembly's "login_screens" resources on every call.
			// They are then narrowed to the host's preferred languages and turned into a JSON
			// object.
			StringsLoader.LoadStrings (Assembly.GetExecutingAssembly (), "login_screens", langStrings);
			var langJson = TranslationsUtils.StringsToJsonObject (langStrings.GetAllStrings (callbacks.GetPreferredLanguages ()));

			// Stays null when the host does not support a custom logo, so the response then
			// carries a null imagedata.
			List<CustomizationLoader.LoadedImagePart> imagedata = null;

			if (callbacks.CustomLogoSupported ()) {
				imagedata = customLogo.GetImageData ();
			}

			return new { strings = langJson, imagedata = imagedata };
		}

		/// <summary>
		/// Queries the authenticator on every call. StartTwoFactorAuthentication can therefore read
		/// settings up to three times in one request.
		/// </summary>
		ComponentSettings GetComponentSettings () {
			return authenticator.GetComponentSettings (callbacks.GetComponentType (), callbacks.GetComponentRegistrationAdditionalParams ());
		}

		/// <summary>
		/// When a self-enrollment key is requested, login is delayed until enrollment and the key
		/// is stored for SelfEnroll. Otherwise the user is logged in at once.
		/// </summary>
		void HandleAuthenticated (bool generateSelfEnrollmentKey, string selfEnrollmentKey) {
			Logger.Debug ("Authenticated (user: {0})", user);
			Logger.Trace ("Removing push challenge id (user: {0})", user);
			// Clearing the challenge id after success stops the same push approval from being
			// checked again in this session.
			callbacks.RemoveSessionValue (sessionDataKey_PushChallengeId);
			if (generateSelfEnrollmentKey) {
				Logger.Trace ("Authenticated, setting self-enrollment key (user: {0})", user);
				// No LogIn happens on this path. The stored key is what the next SelfEnroll
				// request sends to the authenticator.
				callbacks.SetSessionValue (sessionDataKey_SelfEnrollmentKey, selfEnrollmentKey);
			} else {
				Logger.Debug ("Authenticated, logging in (user: {0})", user);
				// This is the only place in this method where the user is logged in, and it runs
				// only when no self-enrollment key was requested.
				callbacks.LogIn ();
			}
		}
	}
}
