/*
 * Checks a user's second factor against stored credentials and returns the outcome together with a
 * possibly rebuilt credential set. The normal path tries the soft token, SMS code, hard token and
 * master recovery key (MRK) in that fixed order and returns the first success. The compound path
 * splits a password-plus-OTP string from its end, checks the OTP part the same way, then checks
 * the remaining password with the external password authenticator. Soft-token, SMS and push checks
 * rebuild Credentials (validator state, consumed SMS code, new push credential), so those changes
 * exist only in the returned result. Authenticate, Authenticate_Compound, AuthenticateExact,
 * AuthenticatePushChallenge and AuthenticateFido all pass their result through PostAuthenticate,
 * which updates the MRK after a success.
 */
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Core.Authentication.Otp;
using System;
using WELVALIA.Constants;
using System.Linq;

namespace WELVALIA.Core.Authentication
{
    /// <summary>
    /// Keeps no per-call state of its own: per-user data arrives in Credentials and
    /// EnabledCredentials and leaves in the returned result, while the four injected authenticators
    /// do the token-specific work.
    /// </summary>
    public class Authenticator
    {
        // ====================================== used for logging =====================================
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        // =============================================================================================

        private readonly IExternalPasswordAuthenticator _externalPasswordAuthenticator;
        /// <summary>
        /// Validates hard-token OTPs and, in compound mode, supplies the OTP length used to cut the
        /// OTP off the end of the password.
        /// </summary>
        private readonly IHardTokenAuthenticator _hardTokenAuthenticator;
        /// <summary>
        /// Validates the master recovery key, supplies its length for compound extraction, and is
        /// told to update the MRK after every successful authentication.
        /// </summary>
        private readonly IMrkAuthenticator _mrkAuthenticator;
        /// <summary>
        /// Checks push challenges and returns a replacement push credential along with the result.
        /// </summary>
        private readonly IPushAuthenticator _pushAuthenticator;

        /// <summary>
        /// Dependencies are stored without checks; each is first used only when its credential path
        /// runs, so the MRK authenticator is touched on any success through PostAuthenticate.
        /// </summary>
        public Authenticator(IExternalPasswordAuthenticator externalPasswordAuthenticator,
            IHardTokenAuthenticator hardTokenAuthenticator,
            IMrkAuthenticator mrkAuthenticator,
            IPushAuthenticator pushAuthenticator)
        {
            _externalPasswordAuthenticator = externalPasswordAuthenticator;
            _hardTokenAuthenticator = hardTokenAuthenticator;
            _mrkAuthenticator = mrkAuthenticator;
            _pushAuthenticator = pushAuthenticator;
        }

        /// <summary>
        /// Expiry is checked before the protocol is looked at, so an expired code fails under every
        /// protocol; the stored code is then compared as plaintext or used to recompute an MSCHAPv2
        /// response.
        /// </summary>
        private AuthResult authenticateSms(SmsSecurityCredential smsCredential,
                                           CoreAuthParameters ap)
        {
            // Check if the SMS-sent credential not expired yet
            if (DateTime.Compare(DateTime.UtcNow, smsCredential.Expiry) > 0)
            {
                // Only a time strictly later than Expiry fails here; a request at exactly Expiry
                // still goes on to the comparison.
                Logger.Error("SMS OTP has expired.");
                return new AuthResult() { Authenticated = false };
            }

            // Perform authentication
            switch (ap.ProtocolType)
            {
                // Spaces are removed from the supplied password only, so a typed "123 456" matches
                // a stored "123456"; the comparison is exact ordinal string equality, with no
                // other normalisation.
                case AuthProtocolType.Plaintext:
                    // Compare the plaintext password
                    var result = smsCredential.Password == ap.Password.Replace(" ", string.Empty);
                    Logger.Debug("Result of SMS password authentication: {0}", result);

                    return new AuthResult() { Authenticated = result };

                // The stored SMS code acts as the NT password: AuthenticateMsChapV2 recomputes the
                // expected response from the challenge, and on success the result also carries the
                // MSCHAPv2 success message and keys.
                case AuthProtocolType.MsChapV2:
                    // Compare the MSCHAPv2 response
                    // NOTE - we don't have to do any tunnelling of MSCHAPv2 as would be the case with regular AD authentication

                    var viaMsChapV2 = AuthenticateMsChapV2(ap, smsCredential.Password);
                    Logger.Debug("Result of MSCHAPv2 SMS password authentication: {0}", viaMsChapV2.Authenticated);

                    return viaMsChapV2;

                // Any other protocol type is rejected without comparing the code.
                default:
                    Logger.Error("Authentication failed : unsupported Authentication Protocol.");
                    return new AuthResult() { Authenticated = false };
            }
        }

        /// <summary>
        /// Returns the same credentials on every failure path; only a successful match changes
        /// them, by dropping the SMS credential.
        /// </summary>
        private AuthResultWithCredentials AuthenticateSmsOtp(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge
            CoreAuthParameters ap)
        {
            Logger.Trace("Authenticating sms password...");

            // Check if SMS passwords are enabled
            if (!enabledCredentials.SmsOtps)
            {
                Logger.Debug("Sms passwords are not enabled. Returning false.");
                // A disabled SMS method fails before the stored credential is even read.
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            // Check if we have any SMS-sent credentials
            if (!credentials.SmsOtp.HasValue)
            {
                Logger.Debug("Sms passwords are enabled but no SMS credential exists. Returning false.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            // Expiry and the actual comparison happen in authenticateSms; this method only decides
            // which credentials to hand back.
            var result = authenticateSms(credentials.SmsOtp.Value, ap);
            Logger.Debug("Result of SMS OTP authentication: {0}", result.Authenticated);

            // If the result was successful, delete the SMS credential
            Option<SmsSecurityCredential> newSmsOtpCredential = result.Authenticated
                ? new None<SmsSecurityCredential>()
                : new Some<SmsSecurityCredential>(credentials.SmsOtp.Value);
            // On success SmsOtp becomes None so the code cannot be used a second time; on failure
            // it is kept, so the user can retry until expiry. All other credential slots are
            // copied unchanged.
            var newCredentials = new Credentials(newSmsOtpCredential, credentials.SoftToken, credentials.HardToken, credentials.Mrk, credentials.Push, credentials.FIDO);

            // The audit type is set only on success; failed results carry null.
            return new AuthResultWithCredentials(result, newCredentials, enabledCredentials, result.Authenticated ? Audit2FaTypes.Sms : null);
        }

        /// <summary>
        /// The validator gets the stored secret and counter and returns both the result and the
        /// secret/counter to store next, so a matched code can move the counter forward.
        /// </summary>
        private Tuple<AuthResult, SoftTokenSecurityCredential_EventBased> AuthenticateOtp_EventBased(
           SoftTokenSecurityCredential_EventBased credential,
           // username, realm, OTP, protocol type, MSCHAPv2 challenge
           CoreAuthParameters ap,
           AuthenticationModeAndCounter modeAndCounter)
        {
            var validator = new OtpValidator_EventBased();
            var otpValidationResult = validator.Validate(new OtpData(credential.SharedSecret, credential.Counter, HashAlgorithmType.NotSpecified), ap, modeAndCounter);

            // Set a new event-based credential - provisioning URL stays the same
            var hasAuthenticatedAtLeastOnce = credential.HasAuthenticated || otpValidationResult.Item1.Authenticated;
            // The provisioning URL is copied from the old credential; secret and counter come from
            // the validator's output.
            var newCredential = new SoftTokenSecurityCredential_EventBased(otpValidationResult.Item2.SharedSecret, otpValidationResult.Item2.Counter, credential.ProvisioningUrl, hasAuthenticatedAtLeastOnce);

            return Tuple.Create(otpValidationResult.Item1, newCredential);
        }

        /// <summary>
        /// Validation uses the current Unix time plus the configured backward and forward
        /// tolerances, so codes from neighbouring time steps within that window are accepted.
        /// </summary>
        private Tuple<AuthResult, SoftTokenSecurityCredential_TimeBased> AuthenticateOtp_TimeBased(
           SoftTokenSecurityCredential_TimeBased credential,
           // username, realm, OTP, protocol type, MSCHAPv2 challenge
           CoreAuthParameters ap)
        {
            // To account for user's time drift, we'll be checking the given OTP in a tolerance window around calculated OTP
            var validator = new OtpValidator_TimeBased(
                DateTimeUtils.ToUnixTime(DateTime.UtcNow), BindingConfig.TimeBasedToleranceSeconds_Soft_Backward, BindingConfig.TimeBasedToleranceSeconds_Soft_Forward);

            // The stored time-interval counter and interval length go in with the secret; the
            // validator's returned counter is what gets stored next.
            var otpValidationResult = validator.Validate(new OtpData(credential.SharedSecret, credential.TimeIntervalCounter, HashAlgorithmType.NotSpecified), ap, credential.TimeIntervalSeconds, 0L);

            // Set a new time-based credential - provisioning URL and time interval stays the same
            var hasAuthenticatedAtLeastOnce = credential.HasAuthenticated || otpValidationResult.Item1.Authenticated;
            // Interval seconds and provisioning URL are carried over unchanged; only secret,
            // counter and the sticky HasAuthenticated flag may differ from the input.
            var newCredential = new SoftTokenSecurityCredential_TimeBased(
                otpValidationResult.Item2.SharedSecret, credential.TimeIntervalSeconds, otpValidationResult.Item2.Counter, credential.ProvisioningUrl, hasAuthenticatedAtLeastOnce);

            return Tuple.Create(otpValidationResult.Item1, newCredential);
        }

        /// <summary>
        /// The method is dispatched on the stored soft-token subclass; a missing soft token or
        /// disabled soft tokens give a plain failure with the original credentials.
        /// </summary>
        private AuthResultWithCredentials AuthenticateSoftTokenOtp(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, use soft tokens?, use hard tokens?
            CoreAuthParameters ap,
            AuthenticationModeAndCounter modeAndCounter)
        {
            Logger.Trace("Authenticating soft token password...");

            // Check if soft tokens are enabled
            if (!enabledCredentials.SoftTokens)
            {
                Logger.Debug("Soft tokens are not enabled. Returning false.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            // Map runs only when a soft-token credential is stored; otherwise GetOrElse supplies
            // the failure result.
            return credentials.SoftToken
                .Map(credential =>
                {
                    var softTokenResult = null as AuthResult;
                    var newSoftTokenCredential = null as SoftTokenSecurityCredentialBase;
                    if (credential is SoftTokenSecurityCredential_EventBased)
                    {
                        // Only the event-based branch needs modeAndCounter; the time-based branch
                        // ignores it and works from the clock.
                        if (modeAndCounter == null)
                        {
                            Logger.Trace("modeAndCounter missing, not authenticated");
                            return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
                        }

                        Logger.Debug("Using event-based credential");
                        var result = AuthenticateOtp_EventBased(
                            (SoftTokenSecurityCredential_EventBased)credential, ap, modeAndCounter);
                        softTokenResult = result.Item1;
                        newSoftTokenCredential = result.Item2;
                    }
                    else if (credential is SoftTokenSecurityCredential_TimeBased)
                    {
                        Logger.Debug("Using time-based credential");
                        var result = AuthenticateOtp_TimeBased(
                            (SoftTokenSecurityCredential_TimeBased)credential, ap);
                        softTokenResult = result.Item1;
                        newSoftTokenCredential = result.Item2;
                    }
                    else
                    {
                        // An unknown soft-token subclass throws instead of failing quietly, so the
                        // exception leaves through whichever public method started the check.
                        throw new Exception("Unsupported soft token credential type.");
                    }
                    Logger.Debug("Result of Soft Token authentication: {0}", softTokenResult.Authenticated);

                    // The soft-token slot is replaced even when validation fails, so validator
                    // changes to counter or secret are carried in the result.
                    var newCredentials = new Credentials(credentials.SmsOtp, Option.Create(newSoftTokenCredential), credentials.HardToken, credentials.Mrk, credentials.Push, credentials.FIDO);

                    // The audit type is Otp only on success.
                    return new AuthResultWithCredentials(softTokenResult, newCredentials, enabledCredentials, softTokenResult.Authenticated ? Audit2FaTypes.Otp : null);
                })
                .GetOrElse(() =>
                {
                    return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
                });
        }

        /// <summary>
        /// The hard-token credential is never rebuilt: the input credentials are returned on
        /// success and on failure.
        /// </summary>
        private AuthResultWithCredentials AuthenticateHardTokenOtp(
            // uses credentials.HardToken
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, bool useSoftTokens, bool useHardTokens
            CoreAuthParameters ap,
            AuthenticationModeAndCounter modeAndCounter)
        {
            Logger.Trace("Authentication hard token password...");

            // Check if hard tokens are enabled
            if (!enabledCredentials.HardTokens)
            {
                Logger.Debug("Hard tokens are not enabled. Returning false.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            // A null modeAndCounter fails before it is checked whether a hard token is stored at
            // all.
            if (modeAndCounter == null)
            {
                Logger.Trace("modeAndCounter missing, not authenticated");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            return credentials.HardToken
                .Map(credential =>
                {
                    // We have a hard token and a credential is stored - perform authentication now
                    var result = _hardTokenAuthenticator.Authenticate(
                        credential, ap, modeAndCounter, DateTimeUtils.ToUnixTime(DateTime.UtcNow));

                    // NOTE: we're not updating the credential here, since there's no logic change per authentication result... unlike for soft tokens
                    return new AuthResultWithCredentials(result, credentials, enabledCredentials, result.Authenticated ? Audit2FaTypes.HardTokens : null);
                })
                .GetOrElse(() =>
                {
                    return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
                });
        }

        /// <summary>
        /// The master recovery key is accepted only as a fallback for users who have some second
        /// factor enabled and only when the request names a computer and component.
        /// </summary>
        private AuthResultWithCredentials AuthenticateMRK(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, MRK, computer key
            CoreAuthParameters ap)
        {
            Logger.Trace("Authentication master recovery key...");

            // Pre-condition check: don't authenticate if user doesn't have any 2FA credentials enabled
            if (enabledCredentials.None)
            {
                // Users with no enabled 2FA method cannot authenticate by MRK, even if one is
                // stored.
                Logger.Trace("Not accepting MRK because this user does not have any 2FA enabled.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            // Pre-condition check: MRK is not applicable if the machine key or component type is missing, complete 2FA session must happen
            if (string.IsNullOrEmpty(ap.ComputerKey) || ap.ComponentType == null)
            {
                // An empty ComputerKey or a null ComponentType rules MRK out, so the full 2FA flow
                // must be used instead.
                Logger.Trace("Computer name / component type is missing. MRK not applicable.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }
            // The credentials are passed unchanged to the MRK authenticator and returned
            // unchanged; any MRK update happens later in PostAuthenticate.
            var result = _mrkAuthenticator.Authenticate(credentials, ap);
            Logger.Debug("Result of Master Recovery Key authentication: {0}", result.Authenticated);
            return new AuthResultWithCredentials(result, credentials, enabledCredentials, result.Authenticated ? Audit2FaTypes.Mrk : null);
        }

        /// <summary>
        /// Methods run in a fixed order (soft token, SMS, hard token, MRK) and the first success is
        /// returned. Each attempt starts from the original credentials, so rebuilt credentials from
        /// a failed earlier attempt are dropped, and so is the final failure.
        /// </summary>
        private AuthResultWithCredentials AuthenticateResult(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, bool useSoftTokens, bool useHardTokens, MRK, computer key
            CoreAuthParameters ap,
            AuthenticationModeAndCounter soft,
            AuthenticationModeAndCounter hard)
        {
            // Authenticate via soft token, if allowed
            if (ap.SoftTokenOtpAllowed)
            {
                // Failure here does not stop the chain; the same OTP is tried against the next
                // allowed method.
                var softTokenResult = AuthenticateSoftTokenOtp(credentials, enabledCredentials, ap, soft);
                if (softTokenResult.AuthResult.Authenticated)
                {
                    return softTokenResult;
                }
            }

            // Authenticate via SMS-sent OTP, if allowed
            if (ap.SmsOtpAllowed)
            {
                var smsSentOtpResult = AuthenticateSmsOtp(credentials, enabledCredentials, ap);
                if (smsSentOtpResult.AuthResult.Authenticated)
                {
                    return smsSentOtpResult;
                }
            }

            // Authenticate via hard token, if allowed
            if (ap.HardTokenOtpAllowed)
            {
                var hardTokenResult = AuthenticateHardTokenOtp(credentials, enabledCredentials, ap, hard);
                if (hardTokenResult.AuthResult.Authenticated)
                {
                    return hardTokenResult;
                }
            }

            // Authenticate via MRK, if applicable
            if (credentials.Mrk.HasValue && !string.IsNullOrEmpty(ap.ComputerKey) && ap.ComponentType != null)
            {
                // The same preconditions as inside AuthenticateMRK are checked here first, so the
                // MRK path is entered only when a key is stored and the request identifies
                // computer and component.
                var mrkResult = AuthenticateMRK(credentials, enabledCredentials, ap);
                if (mrkResult.AuthResult.Authenticated)
                {
                    return mrkResult;
                }
            }

            Logger.Debug("None of the authentication methods succeeded. Returning false.");
            // When every method fails or none is allowed, the original credentials come back
            // unchanged.
            return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
        }

        /// <summary>
        /// Each method cuts its own expected OTP length off the end of the password, builds
        /// parameters allowing only itself, and on success returns the result together with the
        /// leftover password for the second phase.
        /// </summary>
        private AuthResultWithCompoundCredentials AuthenticateCompoundOtp(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, bool useSoftTokens, bool useHardTokens, MRK, computer key
            CoreAuthParameters ap)
        {
            // Authentcate the OTP via soft token if enabled
            if (ap.SoftTokenOtpAllowed)
            {
                // Extract the OTP and password
                var otpAndPassword = ExtractOtpAndPasswordFromCompoundBlob(
                    (int)new OtpData(BitConverter.GetBytes(0), 0, HashAlgorithmType.NotSpecified).OtpLength, ap);
                // The OTP length comes from a throwaway OtpData built only to read OtpLength; None
                // means the password was too short or the length was zero.
                if (otpAndPassword.HasValue)
                {
                    var extractedPassword = otpAndPassword.Value.ExtractedPassword;
                    // Only realm, username and the extracted OTP are carried into the new
                    // parameters, with soft token the only method allowed.
                    var parametersForSoftToken = new CoreAuthParameters(ap.Realm, ap.Username, otpAndPassword.Value.ExtractedOtp)
                    {
                        SoftTokenOtpAllowed = ap.SoftTokenOtpAllowed,
                        SoftTokenPushAllowed = false,
                        SmsOtpAllowed = false,
                        HardTokenOtpAllowed = false
                    };
                    var otpOnlyResult = AuthenticateSoftTokenOtp(credentials, enabledCredentials, parametersForSoftToken, new AuthenticationModeAndCounter
                    {
                        mode = AuthenticationMode.CURRENT_COUNTER  // leave counter at 0 to force look-back and -forward mode because OTP is in compound password
                    });
                    if (otpOnlyResult.AuthResult.Authenticated)
                    {
                        // The leftover password travels with the result so
                        // AuthenticateCompoundResult can check it in the second phase.
                        return new AuthResultWithCompoundCredentials(otpOnlyResult, extractedPassword, Audit2FaTypes.Otp);
                    }
                }
            }

            // Authenticate the OTP via SMS-sent OTP if allowed
            if (ap.SmsOtpAllowed)
            {
                // SMS codes are cut off at a fixed length of six characters, not counting
                // separating spaces.
                const int fixedSmsOtpLen = 6;
                // Extract the OTP and password
                var otpAndPassword = ExtractOtpAndPasswordFromCompoundBlob(fixedSmsOtpLen, ap);
                if (otpAndPassword.HasValue)
                {
                    var extractedPassword = otpAndPassword.Value.ExtractedPassword;
                    // As with the soft token, only SMS is allowed in these parameters, so
                    // AuthenticateSmsOtp checks just the extracted part.
                    var parametersForSmsOtp = new CoreAuthParameters(ap.Realm, ap.Username, otpAndPassword.Value.ExtractedOtp)
                    {
                        SoftTokenOtpAllowed = false,
                        SoftTokenPushAllowed = false,
                        SmsOtpAllowed = ap.SmsOtpAllowed,
                        HardTokenOtpAllowed = false
                    };
                    var smsSentOtpResult = AuthenticateSmsOtp(credentials, enabledCredentials, parametersForSmsOtp);
                    if (smsSentOtpResult.AuthResult.Authenticated)
                    {
                        return new AuthResultWithCompoundCredentials(smsSentOtpResult, extractedPassword, Audit2FaTypes.Sms);
                    }
                }
            }

            // Authenticate the OTP via hard token, if allowed and a hard token is available
            if (ap.HardTokenOtpAllowed && credentials.HardToken.HasValue)
            {
                // Extract the OTP and password
                var otpAndPassword = ExtractOtpAndPasswordFromCompoundBlob(_hardTokenAuthenticator.GetOTPLength(credentials.HardToken.Value).GetOrElse(() => 0), ap);
                // A hard token whose length cannot be determined falls back to 0, and extraction
                // returns None for 0, so this step is skipped.
                if (otpAndPassword.HasValue)
                {
                    var extractedPassword = otpAndPassword.Value.ExtractedPassword;
                    // Only the hard token is allowed here; the CURRENT_COUNTER mode below gets
                    // past the null check in AuthenticateHardTokenOtp.
                    var parametersForHardToken = new CoreAuthParameters(ap.Realm, ap.Username, otpAndPassword.Value.ExtractedOtp)
                    {
                        SoftTokenOtpAllowed = false,
                        SoftTokenPushAllowed = false,
                        SmsOtpAllowed = false,
                        HardTokenOtpAllowed = ap.HardTokenOtpAllowed
                    };
                    var hardTokenResult = AuthenticateHardTokenOtp(credentials, enabledCredentials, parametersForHardToken, new AuthenticationModeAndCounter
                    {
                        mode = AuthenticationMode.CURRENT_COUNTER  // leave counter at 0 to force look-back and -forward mode because OTP is in compound password
                    });
                    if (hardTokenResult.AuthResult.Authenticated)
                    {
                        return new AuthResultWithCompoundCredentials(hardTokenResult, extractedPassword, Audit2FaTypes.HardTokens);
                    }
                }
            }

            // Authenticate the MRK, if one is available and computer key and component type are given
            if (credentials.Mrk.HasValue && !string.IsNullOrEmpty(ap.ComputerKey) && ap.ComponentType != null)
            {
                // Extract the MRK and password
                var mrkAndPassword = ExtractMrkAndPasswordFromCompoundBlob(_mrkAuthenticator.GetMrkLength(ap), ap);
                // Hyphens are not counted toward the MRK length, so users may type the key with or
                // without them.
                if (mrkAndPassword.HasValue)
                {
                    var extractedPassword = mrkAndPassword.Value.ExtractedPassword;
                    // ComputerKey and ComponentType must be copied, because AuthenticateMRK
                    // rejects parameters without them.
                    var parametersForMrk = new CoreAuthParameters(ap.Realm, ap.Username, mrkAndPassword.Value.ExtractedOtp)
                    {
                        ComputerKey = ap.ComputerKey,
                        ComponentType = ap.ComponentType
                    };
                    var mrkResult = AuthenticateMRK(credentials, enabledCredentials, parametersForMrk);
                    if (mrkResult.AuthResult.Authenticated)
                    {
                        return new AuthResultWithCompoundCredentials(mrkResult, extractedPassword, Audit2FaTypes.Mrk);
                    }
                }
            }

            Logger.Debug("Unable to authenticate OTP within compound blob. Returning false.");
            // Failure carries no password and no audit type, so callers cannot go on to the
            // directory check.
            return new AuthResultWithCompoundCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials, null, null);
        }

        /// <summary>
        /// Two phases in order: the OTP inside the compound password must match first, and only
        /// then is the leftover password checked against the directory with the plaintext check.
        /// </summary>
        private AuthResultWithCredentials AuthenticateCompoundResult(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, OTP, protocol type, MSCHAPv2 challenge, bool useSoftTokens, bool useHardTokens, MRK, computer key
            CoreAuthParameters ap,
            // realm
            UserRealm_WithRegParams realm)
        {
            // For a LinOTP compound authentication, we do the following:
            // 1. Check if the received compound password OTP based on any of the enrolled OTP tokens (soft/hard/MRK)
            // 2. If the OTP matches, authenticate the remaining part of the password against AD

            Logger.Trace("Verifying OTP from compound password for user {0}", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            var otpAuth = AuthenticateCompoundOtp(credentials, enabledCredentials, ap);
            if (!otpAuth.AuthResult.Authenticated)
            {
                Logger.Trace("OTP Authentication phase of compound auth for user {0} failed.", LogStrings.UserAndRealm(ap.Username, ap.Realm));
                // The credentials from the OTP phase are returned, not the inputs.
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, otpAuth.Credentials, otpAuth.EnabledCredentials);
            }

            // We haven't authenticated the extracted password, yet, we'll do so using AD
            if (_externalPasswordAuthenticator.AuthenticatePlaintextPassword(ap.Username, otpAuth.Password, realm))
            {
                // On success the compound result object itself is returned, including the
                // credentials rebuilt in the OTP phase.
                Logger.Debug("AD Authentication phase of compound auth for user {0} succeeded.", LogStrings.UserAndRealm(ap.Username, ap.Realm));
                return otpAuth;
            }
            Logger.Trace("AD Authentication phase of compound auth for user {0} failed.", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            // A directory failure still returns the OTP-phase credentials, so an SMS code that
            // matched stays consumed and soft-token validator changes stay in the result.
            return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, otpAuth.Credentials, otpAuth.EnabledCredentials);
        }

        /// <summary>
        /// Both modes use CURRENT_COUNTER with a counter of 0, which lets the validators search around
        /// the stored counter instead of needing an exact one.
        /// </summary>
        public AuthResultWithCredentials Authenticate(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, MRK, computer key
            CoreAuthParameters ap)
        {
            // The first mode object drives soft-token checks and the second hard-token checks.
            var normalAuthResult = AuthenticateResult(credentials, enabledCredentials, ap,
                new AuthenticationModeAndCounter
                {
                    mode = AuthenticationMode.CURRENT_COUNTER  // leave counter at 0 to force look-back and -forward mode
                },
                new AuthenticationModeAndCounter
                {
                    mode = AuthenticationMode.CURRENT_COUNTER  // leave counter at 0 to force look-forward mode
                });

            // PostAuthenticate may update the MRK but does not change the result returned.
            PostAuthenticate(normalAuthResult, ap);
            return normalAuthResult;
        }

        public AuthResultWithCredentials Authenticate_Compound(Credentials credentials, EnabledCredentials enabledCredentials, CoreAuthParameters ap, UserRealm_WithRegParams realm)
        {
            var compoundAuthResult = AuthenticateCompoundResult(credentials, enabledCredentials, ap, realm);

            // The MRK update happens only if both compound phases succeeded, since a directory
            // failure returns an unauthenticated result.
            PostAuthenticate(compoundAuthResult, ap);
            return compoundAuthResult;
        }

        // used in OTP generation
        public AuthResultWithCredentials AuthenticateExact(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            // username, realm, OTP, protocol type, MSCHAPv2 challenge, MRK, computer key
            CoreAuthParameters ap,
            AuthenticationModeAndCounter soft,
            AuthenticationModeAndCounter hard)
        {
            // Unlike Authenticate, the caller supplies the soft and hard modes and counters, so
            // the validators can be held to a specific counter; order and fallbacks are those of
            // AuthenticateResult.
            var exactAuthResult = AuthenticateResult(credentials, enabledCredentials, ap, soft, hard);
            PostAuthenticate(exactAuthResult, ap);

            return exactAuthResult;
        }

        public AuthResultWithCredentials AuthenticatePushChallenge(
            Credentials credentials,
            EnabledCredentials enabledCredentials,
            CoreAuthParameters ap,
            String pushChallengeId)
        {
            // Push challenges skip the OTP chain entirely; success through this path also triggers
            // the MRK update.
            var pushAuthResult = AuthenticatePushChallengeResult(credentials, enabledCredentials, ap, pushChallengeId);

            PostAuthenticate(pushAuthResult, ap);
            return pushAuthResult;
        }

        public AuthResultWithCredentials AuthenticateFido(
            IFido fidoProxy,
            WELVALIAUserState user,
            CoreAuthParameters ap,
            String clientResponse,
            System.Collections.Generic.List<WELVALIA.Services.Interfaces.Fido.FidoCredential> offlineFido)
        {
            // The FIDO proxy does the whole assertion check with the user state and any offline
            // credentials; this method only adds the post-success MRK update.
            var fidoAuthResult = fidoProxy.MakeAssertion(user, clientResponse, offlineFido);

            PostAuthenticate(fidoAuthResult, ap);

            return fidoAuthResult;
        }

        /// <summary>
        /// Runs after the result is final and only when it is authenticated; failed attempts never
        /// touch the MRK.
        /// </summary>
        private void PostAuthenticate(AuthResultWithCredentials authResult, CoreAuthParameters ap)
        {
            if (authResult.AuthResult.Authenticated) {

                _mrkAuthenticator.UpdateMrk(ap);
            }
        }


        /// <summary>
        /// Checks a push challenge by its id and replaces the stored push credential with the one
        /// the push authenticator returns.
        /// </summary>
        private AuthResultWithCredentials AuthenticatePushChallengeResult(
        Credentials credentials,
        EnabledCredentials enabledCredentials,
        CoreAuthParameters ap,
        String pushChallengeId)
        {
            Logger.Trace("Authenticating push challenge...");

            // All three must hold: push enabled for the user, push allowed for this request, and a
            // push credential stored.
            if (!enabledCredentials.SoftTokensPush || !ap.SoftTokenPushAllowed || !credentials.Push.HasValue)
            {
                Logger.Debug("Push authentication not enabled. Returning false.");
                return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
            }

            return credentials.Push
                .Map(credential =>
                {
                    // The push slot is replaced with the returned credential whether or not the
                    // challenge succeeded; other slots are copied unchanged.
                    var result = _pushAuthenticator.Authenticate(credentials.Push.Value, ap, pushChallengeId);
                    Logger.Debug("Result of push challenge authentication: {0}", result.Item1.Authenticated);

                    // Re-create credentials and the enabled ones
                    var newCredentials = new Credentials(credentials.SmsOtp, credentials.SoftToken, credentials.HardToken, credentials.Mrk, Option.Create(result.Item2), credentials.FIDO);

                    return new AuthResultWithCredentials(result.Item1, newCredentials, enabledCredentials, result.Item1.Authenticated ? Audit2FaTypes.Push : null);
                })
                .GetOrElse(() =>
                {
                    return new AuthResultWithCredentials(new AuthResult() { Authenticated = false }, credentials, enabledCredentials);
                });
        }

        /// <summary>
        /// Splits the password from its end: the last otpLength characters, plus any spaces at the
        /// expected grouping spots, form the OTP, and the rest is the password.
        /// </summary>
        private static Option<ExtractedOtpAndPassword> ExtractOtpAndPasswordFromCompoundBlob(int otpLength, CoreAuthParameters ap)
        {
            // A zero length means the token's OTP length is unknown, so no split is attempted.
            if (otpLength == 0)
            {
                Logger.Trace("Cannot perform OTP extraction for zero-length OTP.");
                return new None<ExtractedOtpAndPassword>();
            }

            // This length check ignores spaces; the grouping spaces are counted afterwards.
            if (otpLength > ap.Password.Length)
            {
                Logger.Trace("Supplied password too short for OTP extraction.");
                return new None<ExtractedOtpAndPassword>();
            }

            // Break down space-flanked OTP and password, remove spaces from OTP and give back the pair

            var spaceCount = 0;
            // Positions 4, 8, … from the end are checked for spaces. Example: otpLength 6 and
            // "secret123 456" (length 13): idx 4 hits index 9, a space, so spaceCount is 1; OTP =
            // Substring(6, 7) = "123 456" → "123456", password = "secret".
            for (int idx = 4; idx < otpLength; idx += 4)
                if (ap.Password[ap.Password.Length - idx] == ' ')
                    spaceCount++;

            var otp = ap.Password.Substring(ap.Password.Length - otpLength - spaceCount, otpLength + spaceCount);
            var password = ap.Password.Substring(0, ap.Password.Length - otpLength - spaceCount);
            // Spaces are removed only from the OTP part; the password part is returned as typed.
            return Option.Create(new ExtractedOtpAndPassword(otp.Replace(" ", string.Empty), password));
        }

        /// <summary>
        /// Walks backwards counting non-hyphen characters until mrkLength is reached; that position
        /// starts the MRK part.
        /// </summary>
        private static Option<ExtractedOtpAndPassword> ExtractMrkAndPasswordFromCompoundBlob(int mrkLength, CoreAuthParameters ap)
        {
            if (mrkLength <= 0)
            {
                Logger.Trace("Cannot perform MRK extraction for zero-length MRK.");
                return new None<ExtractedOtpAndPassword>();
            }

            // Extract the last mrkLength characters from the given password string
            // Intentionally ignore hypens as they are completely optional and may be added by users - check would fail (reported by client)

            int length = 0;
            int idx = 0;

            // Example: mrkLength 4 and "pass12-34": counting from the end over '4', '3', '2', '1'
            // (skipping '-') stops at idx 4, giving MRK "12-34" and password "pass".
            for (idx = ap.Password.Length - 1; idx >= 0; idx--)
            {
                if (ap.Password[idx] != '-')
                {
                    length++;
                }

                if (length == mrkLength)
                {
                    break;
                }
            }

            // If the loop runs out of characters, idx ends at -1 with too few counted, and the
            // split is refused.
            if (length < mrkLength)
            {
                Logger.Trace("Supplied password too short for MRK extraction.");
                return new None<ExtractedOtpAndPassword>();
            }

            // Hyphens inside the MRK part stay in the extracted string, and a hyphen just before
            // it stays at the end of the password part.
            var otp = ap.Password.Substring(idx);
            var password = ap.Password.Substring(0, idx);
            return Option.Create(new ExtractedOtpAndPassword(otp, password));
        }

        /// <summary>
        /// Checks only the directory password with no second factor and without PostAuthenticate:
        /// plaintext goes to the plaintext check, MSCHAPv2 to the NTLM check, and any other
        /// protocol fails.
        /// </summary>
        public AuthResult AuthenticateNon2FaPassword(RadiusAuthParameters ap)
        {
            Logger.Debug("Authenticating directly against AD for user {0}",
                LogStrings.UserAndRealm(ap.Username, ap.Realm));

            switch (ap.ProtocolType)
            {
                case AuthProtocolType.Plaintext:

                    Logger.Trace("Authenticating plaintext request directly against AD.");
                    // OTP only in PAP
                    return new AuthResult()
                    {
                        Authenticated = _externalPasswordAuthenticator.AuthenticatePlaintextPassword(ap.Username, ap.Password, ap.Realm)
                    };

                case AuthProtocolType.MsChapV2:

                    Logger.Trace("Using NTLM proxy for authentication of MSCHAPv2 request via AD.");
                    // NT password only in MSCHAPv2
                    return _externalPasswordAuthenticator.AuthenticateNtlmPassword(ap.ToCoreAuthParameters(), ap.Realm);

                default:
                    return new AuthResult() { Authenticated = false };
            }
        }

        /// <summary>
        /// Recomputes the MSCHAPv2 NT response from the request challenge and the given password
        /// and compares it with the client's response; on a match it fills in the success message
        /// and session keys.
        /// </summary>
        public static AuthResult AuthenticateMsChapV2(CoreAuthParameters ap, String userPassword)
        {
            var chelper = new TekRADIUShelper.CHAPHelper();
            var authResult = new AuthResult() { Authenticated = false };

            // Prior to processing the OTP, check if it is blacklisted:
            if (OtpGeneration.BlacklistedOtps.Contains(userPassword))
            {
                // A password on the OTP blacklist is rejected before any hashing, even if the
                // client's response would match it.
                Logger.Warn("Ignoring blacklisted OTP.");
                return authResult;
            }

            // The password is encoded as UTF-16LE, the byte form MSCHAPv2 hashes for the NT
            // password.
            var bytePassword = System.Text.Encoding.Unicode.GetBytes(userPassword);
            var chapResult = chelper.CalcNTChallengeResponse(ap.Challenge, bytePassword);

            if (chelper.BinaryCompare(chapResult, ap.MsChapV2Response))
            {
                authResult.Authenticated = true;
                // This is the hash of the 16-byte NT password hash, which MSCHAPv2 uses to build
                // the success message and derive the session keys.
                var pwdig = chelper.CalcNTPasswordHash(chelper.CalcNTPasswordHash(bytePassword, bytePassword.Length), 16);
                authResult.MsChapV2Success = chelper.GenMSCHAP2Success(pwdig, ap.Challenge, ap.MsChapV2Response);
                authResult.MsChapV2Keys = chelper.get_ms_chap_v2_keys(ap.MsChapV2Response, pwdig);
            }
            return authResult;
        }
    }
}
