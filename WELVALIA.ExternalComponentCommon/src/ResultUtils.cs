/*
 * Turns two-factor results from the backend into what the UI receives. Most FilterForUi overloads
 * build a new object and copy only chosen fields, while the self-enrollment overload returns the
 * object it was given. The StartTwoFactorResult overload first asks AllowsWithout2FA, and if that
 * passes it replaces the whole result with a bare whitelisted one.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.ExternalComponentCommon {
	public static class ResultUtils {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger ();

		public static StartTwoFactorResult CreateResultWithout2FA () {
			Logger.Trace ("Creating result without 2FA");
			return new StartTwoFactorResult {
				Whitelisted = true,
			};
		}

		/// <summary>
		/// Returns true if the result is whitelisted, or if non-2FA users are allowed and
		/// TwoFactorAuthEnabled is explicitly false. A null flag counts as enabled:
		/// Whitelisted=false, allow=true, enabled=null gives false.
		/// </summary>
		public static bool AllowsWithout2FA (StartTwoFactorResult result, bool allowNon2FAusers) {
			Logger.Trace ("Checking if result allows logging in without 2FA: allowNon2FAusers={0}", allowNon2FAusers);
			if (result.Whitelisted) {
				Logger.Trace ("Whitelisted - allowed without 2FA");
				return true;
			}
			if (allowNon2FAusers) {
				Logger.Trace ("Non-2FA users allowed");
				if (!result.TwoFactorAuthEnabled.GetValueOrDefault (true)) {
					Logger.Trace ("Non-2FA users allowed and this is a user without 2FA");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// after start2fa
		/// </summary>
		public static StartTwoFactorResult FilterForUi (StartTwoFactorResult result, bool allowNon2FAusers, bool needsOfflineCacheKey) {
			Logger.Trace ("Filtering start2fa result for UI: allowNon2FAusers={0}, needsOfflineCacheKey={1}", allowNon2FAusers, needsOfflineCacheKey);
			if (AllowsWithout2FA (result, allowNon2FAusers)) {
				return CreateResultWithout2FA ();
			}

			var successfulTwoFaTypes = result.SuccessfulTwoFaTypes;
			// Reached only when the user is not let through without 2FA. A user with 2FA
			// explicitly off is then offered SMS and soft tokens in place of the backend's
			// successful types.
			if (!result.TwoFactorAuthEnabled.GetValueOrDefault (true)) {
				Logger.Trace ("User without 2FA");
                successfulTwoFaTypes = new AuthenticationTypes {
                    Sms = true,
                    SoftTokens = true
                };
			}
			// OfflineCacheKey is copied only when needsOfflineCacheKey is true; fields not named
			// here are not copied from the backend result.
			var uiResult = new StartTwoFactorResult {
				Whitelisted = false,
				SuccessfulTwoFaTypes = successfulTwoFaTypes,
				WaitingTwoFaTypes = result.WaitingTwoFaTypes,
				IncompleteAuthenticationTypes = result.IncompleteAuthenticationTypes,
				PushIdenticon = result.PushIdenticon,
				AssertionOptions = result.AssertionOptions,
				OfflineCacheKey = needsOfflineCacheKey ? result.OfflineCacheKey : null,
				ConfirmingSelfEnrollment = result.ConfirmingSelfEnrollment
			};
			// Logs only whether the challenge, incomplete types and cache key are present, not
			// their values.
			Logger.Trace (
				"Start2fa result for UI: Whitelisted = {0}, SuccessfulTwoFaTypes = {1}, IncompleteAuthenticationTypes = {2}, PushChallengeId={3}, PushIdenticon={4}, OfflineCacheKey={5}",
				uiResult.Whitelisted,
				uiResult.SuccessfulTwoFaTypes,
				uiResult.IncompleteAuthenticationTypes != null,
				uiResult.PushChallengeId != null,
				uiResult.PushIdenticon,
				uiResult.OfflineCacheKey != null
			);
			return uiResult;
		}

		/// <summary>
		/// after authenticate
		/// </summary>
		public static AuthResult FilterForUi (AuthResult result) {
			Logger.Trace ("Filtering auth result for UI");
			// Only Authenticated is copied, so the SelfEnrollmentKey logged below is the new
			// object's, not the backend's.
			var uiResult = new AuthResult {
				Authenticated = result.Authenticated
			};
			Logger.Trace (
				"Auth result for UI: Authenticated = {0}, SelfEnrollmentKey = {1}",
				uiResult.Authenticated,
				uiResult.SelfEnrollmentKey
			);
			return uiResult;
		}

		/// <summary>
		/// after checkPushChallenge
		/// </summary>
		public static PushChallengeResult FilterForUi (PushChallengeResult result) {
			Logger.Trace ("Filtering push challenge result for UI");
			// Only Result is copied from the backend result.
			var uiResult = new PushChallengeResult {
				Result = result.Result
			};
			Logger.Trace (
				"Push result for UI: Result = {0}, SelfEnrollmentKey = {1}",
				uiResult.Result,
				uiResult.SelfEnrollmentKey
			);
			return uiResult;
		}

		/// <summary>
		/// after makeAssertion
		/// </summary>
		public static SelfEnrollment_Result FilterForUi (SelfEnrollment_Result result) {
			Logger.Trace ("Filtering self-enrollment result for UI");
			// No copy is made: the caller's object is returned and logged, so changes to either
			// affect both.
			var uiResult = result;
			Logger.Trace (
				"Self-enrollment result for UI: Sms = {0}, SoftTokens = {1}",
				uiResult.Sms != null,
				uiResult.SoftTokens != null
			);
			return uiResult;
		}
	}
}
