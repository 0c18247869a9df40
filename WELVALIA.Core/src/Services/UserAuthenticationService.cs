/*
 * Turns the parameters of the component-facing calls into CoreAuthParameters and forwards them to
 * the authentication service. CreateParameters sets the default factor mix (SMS, soft-token OTP
 * and hard-token OTP allowed, push not) along with the computer key, name and component type from
 * CallerParamsGetter. Individual methods then narrow that mix, as the push check does. Calls for
 * older components reduce the result to the old TwoFactorAuthenticationTypes enum through
 * FilterAuthenticationTypesForOldComponents, whose first flag says whether the component supports
 * push. Push challenges are looked up in the push thread's storage before any authentication is
 * attempted.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Push;
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Two-factor authentication of users for the components (start, OTP, push, FIDO,
    /// self-enrollment). The caller's parameters (caller and machine name, or the old computer
    /// name and component enums) become the computer key and component type of the request; the
    /// work itself is done by the authentication service.
    /// </summary>
    public class UserAuthenticationService : RetryableService, IUserAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Its PushProvStorage holds the challenge signatures and the offline cache keys.
        /// </summary>
        private readonly IPushProvisioningServiceThread _pushThread;

        public UserAuthenticationService(IAuthenticationService authenticationService, IPushProvisioningServiceThread pushThread)
        {
            _authenticationService = authenticationService;
            _pushThread = pushThread;
        }

        private static CoreAuthParameters CreateParameters(UserRealm realm, string username, string otp, CallerParamsGetter.CallerParams caller)
        {
            // Push is off by default; CheckPushChallengeInternal turns it on and turns the OTP
            // factors off.
            return new CoreAuthParameters(realm, username, otp)
            {
                SmsOtpAllowed = true,
                SoftTokenOtpAllowed = true,
                SoftTokenPushAllowed = false,
                HardTokenOtpAllowed = true,
                ComputerKey = caller.ComputerKey,
                ComputerName = caller.ComputerName,
                ComponentType = caller.ComponentType
            };
        }

        /// <summary>
        /// Components that know neither push nor FIDO get the types they can offer.
        /// </summary>
        private static TwoFactorAuthenticationTypes ToOldTypes(StartTwoFactorResult result, bool supportsPush)
        {
            // Whitelisted users, and results without a type list, skip filtering; the
            // Start2FaResult conversion supplies their old-style types.
            if (result.Whitelisted || result.AllTwoFaTypes == null)
            {
                return new Start2FaResult(result).AllTwoFaTypes;
            }
            // Only the clone is filtered.
            var types = result.AllTwoFaTypes.Clone();
            types.FilterAuthenticationTypesForOldComponents(supportsPush, false);
            return types.ToOldTwoFactorAuthenticationTypesEnum();
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent)
        {
            // Sends an SMS but no push, and filters the types as for a component without push.
            var result = StartTwoFactorAuthenticationInternal(realm, username, ip, wlComponent, null, true, false, null, null, null, false, false);
            return ToOldTypes(result, false);
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent)
        {
            // Sends nothing. Unlike the call above, the types are filtered as for a push-capable
            // component.
            var result = StartTwoFactorAuthenticationInternal(realm, username, ip, wlComponent, null, false, false, null, null, null, false, false);
            return ToOldTypes(result, true);
        }

        public Start2FaResult StartTwoFactorAuthenticationWithPush(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            // Sends both SMS and push. The start result is kept, but its type list is replaced by
            // the filtered old-style types.
            var result = StartTwoFactorAuthenticationInternal(realm, username, ip, wlComponent, pushComponent, true, true, null, null, null, false, false);
            return new Start2FaResult(result) { AllTwoFaTypes = ToOldTypes(result, true) };
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypes(UserRealm realm, string username)
        {
            // Same source as GetAuthenticationTypesWithPush; only the push flag given to the
            // filter differs.
            var types = _authenticationService.GetAuthenticationTypes(realm, username);
            types.FilterAuthenticationTypesForOldComponents(false, false);
            return types.ToOldTwoFactorAuthenticationTypesEnum();
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(UserRealm realm, string username)
        {
            var types = _authenticationService.GetAuthenticationTypes(realm, username);
            types.FilterAuthenticationTypesForOldComponents(true, false);
            return types.ToOldTwoFactorAuthenticationTypesEnum();
        }

        public AuthResult Authenticate(UserRealm realm, string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent, string componentType, bool generateSelfEnrollmentKey)
        {
            return AuthenticateInternal(realm, username, otp, computername, callerName, machineName, mrkComponent, componentType, generateSelfEnrollmentKey);
        }

        public AuthResult AuthenticateExact(UserRealm realm, string username, string otp, string callerName, string machineName, string componentType, AuthenticationModeAndCounter soft, AuthenticationModeAndCounter hard, bool allowTextMessage, bool generateSelfEnrollmentKey)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            var ap = CreateParameters(realm, username, otp, caller);
            // SMS is allowed here only when allowTextMessage is set. The soft and hard token
            // counters go to the exact check.
            ap.SmsOtpAllowed = allowTextMessage;
            return _authenticationService.AuthenticateExact(ap, soft, hard, generateSelfEnrollmentKey);
        }

        public PushChallengeRes CheckPushChallenge(UserRealm realm, string username, string pushChallengeId)
        {
            // The old check passes no caller details and no self-enrollment request, and returns
            // only the status.
            return CheckPushChallengeInternal(realm, username, pushChallengeId, null, null, null, false).Result;
        }

        public PushChallengeResult CheckPushChallengeNew(UserRealm realm, string username, string pushChallengeId, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey)
        {
            return CheckPushChallengeInternal(realm, username, pushChallengeId, callerName, machineName, componentType, generateSelfEnrollmentKey);
        }

        public AuthResult MakeAssertion(UserRealm realm, string username, string clientResponse, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            // No OTP is set; the client response is checked against the user's FIDO credentials.
            var ap = CreateParameters(realm, username, null, caller);
            return _authenticationService.MakeAssertion(ap, clientResponse, generateSelfEnrollmentKey, offlineFido);
        }

        public string GetPushChallengeOfflineCacheKey(string pushChallengeId)
        {
            // This is the value OfflineCacheKeyMatches compares with. When it is null there, any
            // key passes.
            return _pushThread.PushProvStorage.getOfflineCacheKey(pushChallengeId);
        }

        public StartTwoFactorResult StartTwoFactorAuthenticationInternal(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent? wlComponent, PushComponent? pushComponent, bool sendSms, bool sendPush, string callerName, string machineName, string componentType, bool skipAuthenticationTypeSpecificErrors, bool confirmingEnrollment)
        {
            // Only here do the push and whitelist component enums take part in the caller
            // conversion.
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, pushComponent, wlComponent, componentType);
            var ap = CreateParameters(realm, username, null, caller);
            // The client IP is set only when starting an authentication.
            ap.UserIP = ip;
            // Returns the raw StartTwoFactorResult; the public wrappers above convert it for older
            // components.
            return _authenticationService.StartTwoFactorAuthentication(ap, realm, sendSms, sendPush, caller.ComponentType, skipAuthenticationTypeSpecificErrors, confirmingEnrollment);
        }

        public AuthResult AuthenticateInternal(UserRealm realm, string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent, string componentType, bool generateSelfEnrollmentKey)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(computername, callerName, machineName, mrkComponent, null, null, componentType);
            var ap = CreateParameters(realm, username, otp, caller);
            // OTP logins go through AuthenticateOwa with the default factor mix from
            // CreateParameters.
            return _authenticationService.AuthenticateOwa(ap, generateSelfEnrollmentKey);
        }

        /// <summary>
        /// A challenge the phone has not answered yet gives NoChange; an unknown or expired one,
        /// and a refused answer, give DoNotAskAgain.
        /// </summary>
        public PushChallengeResult CheckPushChallengeInternal(UserRealm realm, string username, string pushChallengeId, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey)
        {
            // The signature is checked first, so polling an unanswered or unknown challenge never
            // reaches the authentication service.
            var signature = _pushThread.PushProvStorage.getSignature(pushChallengeId);
            if (!signature.HasValue)
            {
                Logger.Debug("Push challenge {0} of user {1} does not exist (any more)", pushChallengeId, LogStrings.UserAndRealm(username, realm));
                return new PushChallengeResult { Result = PushChallengeRes.DoNotAskAgain };
            }
            // A stored signature with an empty Sign means the phone has not answered yet.
            if (string.IsNullOrEmpty(signature.Value.Sign))
            {
                return new PushChallengeResult { Result = PushChallengeRes.NoChange };
            }

            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            var ap = CreateParameters(realm, username, null, caller);
            // Only the push factor can succeed for this check.
            ap.SmsOtpAllowed = false;
            ap.SoftTokenOtpAllowed = false;
            ap.HardTokenOtpAllowed = false;
            ap.SoftTokenPushAllowed = true;
            var result = _authenticationService.AuthenticatePushChallenge(ap, pushChallengeId, generateSelfEnrollmentKey);
            return new PushChallengeResult
            {
                Result = result.Authenticated ? PushChallengeRes.Authorized : PushChallengeRes.DoNotAskAgain,
                SelfEnrollmentKey = result.SelfEnrollmentKey
            };
        }

        /// <summary>
        /// A user the component vouches for (verified realm) is registered first.
        /// </summary>
        public bool HasTwoFactorEnabledInternal(UserRealm_WithAutoRegParams realm, string username)
        {
            // Defaults are added first, so IsVerified is read from the completed realm.
            realm = RealmUtils.AddRealmDefaults(realm);
            if (realm.IsVerified)
            {
                // Registration happens before the profile is read, so the flag returned below
                // reflects the registered user.
                _authenticationService.AutoRegisterUser(realm, username);
            }
            return _authenticationService.GetUserProfile(realm, username).TwoFactorAuthEnabled;
        }

        public string MakeCredentialOptions(UserRealm realm, string username, string displayName, string callerName, string machineName, string componentType)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            // Only the derived component type and computer key are passed on; the caller and
            // machine names themselves are not.
            return _authenticationService.MakeCredentialOptions(realm, username, displayName, caller.ComponentType, caller.ComputerKey);
        }

        public SelfEnrollment_Result SelfEnroll(UserRealm realm, string username, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string callerName, string machineName, string componentType)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            // As above, the caller is reduced to component type and computer key before
            // self-enrollment.
            return _authenticationService.SelfEnroll(realm, username, selfEnrollmentKey, userInput, qrImageFormat, qrOneBitPixel, qrSize, caller.ComponentType, caller.ComputerKey);
        }
    }
}
