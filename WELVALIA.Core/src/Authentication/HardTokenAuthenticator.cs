/*
 * Checks a one-time password from a hardware token against the token record in storage, then
 * writes the advanced state back. Authenticate runs its guards, locks on the token serial number,
 * loads the record and sends it to the HOTP or TOTP path by its runtime type. Each path validates
 * through an OTP validator. On success it stores a clone with the new counter and, for TOTP with
 * auto-resync on, a new drift. GetOTPLength reads the same storage without the lock and only
 * reports the configured OTP length.
 */
using System;
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Services;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core.Authentication
{
    public class HardTokenAuthenticator : IHardTokenAuthenticator
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly IStorageProvider _storage;


        public HardTokenAuthenticator(IStorageProvider storage)
        {
            if (storage == null) throw new ArgumentNullException("hardTokenStorage");
            _storage = storage;
        }

        /// <summary>
        /// The guards run in this order: null parameters throw, a disallowed hard token OTP returns
        /// failure, a null credential throws, and hard tokens disabled in settings return failure.
        /// Because the allowed check comes first, a null credential yields failure instead of an
        /// exception when hard token OTPs are not allowed.
        /// </summary>
        public AuthResult Authenticate(HardTokenSecurityCredential hardTokenCredential, CoreAuthParameters ap, AuthenticationModeAndCounter modeAndCounter, long serverTime)
        {
            if (ap == null)
            {
                Logger.Warn("Attempting to authenticate hard token with null authentication parameters; throwing exception.");
                throw new ArgumentNullException("ap");
            }

            if (!ap.HardTokenOtpAllowed)
            {
                Logger.Debug("Hard token OTPs are not allowed; returning failure.");
                return AuthResult.Failure;
            }

            if (hardTokenCredential == null)
            {
                Logger.Warn("Attempting to authenticate hard token with null credential; throwing exception.");
                throw new ArgumentNullException("hardTokenCredential");
            }
            
            var settings = _storage.Get().settingsProvider; 

            if (!new CoreSettingsAccess(settings, null).GetHardTokensEnabled())
            {
                Logger.Warn("Hard tokens disabled - cannot use them for authentication");
                return AuthResult.Failure;
            }

            // Loading, validating and writing back the counter all happen inside the lock on the
            // serial number. So two calls holding this lock for the same token cannot both
            // validate against the same stored counter.
            using (ObjectsLocking.LockHardToken(hardTokenCredential.HardTokenSerialNumber))
            {
                var hardTokenDataOption = _storage.Get().hardTokenStorage.GetHardToken(hardTokenCredential.HardTokenSerialNumber);
                if (!hardTokenDataOption.HasValue)
                {
                    Logger.Warn("Attempting to authenticate '{0}' that cannot be loaded; returning failure.", hardTokenCredential.HardTokenSerialNumber);
                    return AuthResult.Failure;
                }

                // A record outside its date window fails before any OTP is computed.
                if (!hardTokenDataOption.Value.DateWindowValid())
                {
                    Logger.Debug("Attempting to authenticate expired hard token; returning failure.");
                    return AuthResult.Failure;
                }

                // Dispatch is by runtime type and HOTP is tried first. A record of neither type
                // throws InvalidOperationException rather than returning failure.
                var hotpHardTokenData = hardTokenDataOption.Value as HOTPHardTokenData;
                if (hotpHardTokenData != null)
                {
                    return Authenticate_HOTP(hotpHardTokenData, ap, modeAndCounter);
                }

                var totpHardTokenData = hardTokenDataOption.Value as TOTPHardTokenData;
                if (totpHardTokenData != null)
                {
                    return Authenticate_TOTP(totpHardTokenData, ap, serverTime);
                }

                Logger.Debug("Hard token with type '{0}' is not supported", hardTokenDataOption.Value.GetType().FullName);
                throw new InvalidOperationException(String.Format("Hard token with type '{0}' is not supported", hardTokenDataOption.Value.GetType().FullName));
            }
        }

        /// <summary>
        /// Unlike Authenticate, this takes no lock and checks neither the allowed flags nor the
        /// date window. A null credential or a missing record gives None instead of throwing.
        /// </summary>
        public Utilities.Collections.Option<int> GetOTPLength(HardTokenSecurityCredential hardTokenCredential)
        {
            if (hardTokenCredential == null)
            {
                Logger.Warn("Attempting to get OTP length for null credential; returning none.");
                return new None<int>();
            }

            var hardTokenDataOption = _storage.Get().hardTokenStorage.GetHardToken(hardTokenCredential.HardTokenSerialNumber);
            if (!hardTokenDataOption.HasValue)
            {
                Logger.Warn("Attempting to get OTP length for hard token '{0}' that cannot be loaded; returning none.", hardTokenCredential.HardTokenSerialNumber);
                return new None<int>();
            }

            return new Some<int>(hardTokenDataOption.Value.OTPLength);
        }

        /// <summary>
        /// This is the event-based check. The validator starts from the stored counter and returns
        /// the data it ended on, and that data's counter becomes the new stored value.
        /// </summary>
        AuthResult Authenticate_HOTP(HOTPHardTokenData hardTokenData, CoreAuthParameters ap, AuthenticationModeAndCounter modeAndCounter)
        {
            Logger.Debug("Authenticating HOTP hard token '{0}'.", hardTokenData.SerialNumber);

            var v = new OtpValidator_EventBased();

            var inputData = new OtpData(hardTokenData.SharedSecret, hardTokenData.Counter, hardTokenData.HashAlgorithm, hardTokenData.OTPLength);

            var resultWithData = v.Validate(inputData, ap, modeAndCounter);
            var result = resultWithData.Item1;
            var outputData = resultWithData.Item2;

            if (result.Authenticated)
            {
                Logger.Trace("HOTP hard token authenticated successfully: {0}", hardTokenData.SerialNumber);

                // The new counter goes on a clone, so the loaded record keeps its old values and
                // only the clone is written to storage. On failure nothing is stored and the
                // counter stays where it was.
                var clone = hardTokenData.Clone();
                clone.Counter = outputData.Counter;

                _storage.Get().hardTokenStorage.UpdateHardToken(clone);

                Logger.Debug("Authentication succeeded for HOTP hard token '{0}'.", hardTokenData.SerialNumber);
            }
            else
            {
                Logger.Debug("Authentication failed for HOTP hard token '{0}'.", hardTokenData.SerialNumber);
            }
            return result;
        }

        AuthResult Authenticate_TOTP(TOTPHardTokenData hardTokenData, CoreAuthParameters ap, long serverTime)
        {
            Logger.Debug("Authenticating TOTP hard token '{0}'.", hardTokenData.SerialNumber);

            // The validator is built around the server time with the hard-token backward and
            // forward tolerances from BindingConfig. The stored interval length and drift go to
            // Validate along with the stored interval counter.
            var v = new OtpValidator_TimeBased(serverTime, BindingConfig.TimeBasedToleranceSeconds_Hard_Backward, BindingConfig.TimeBasedToleranceSeconds_Hard_Forward);

            var inputData = new OtpData(hardTokenData.SharedSecret, hardTokenData.TimeIntervalCounter, hardTokenData.HashAlgorithm, hardTokenData.OTPLength);

            var resultWithData = v.Validate(inputData, ap, hardTokenData.TimeIntervalSeconds, hardTokenData.TimeDriftSeconds);
            var result = resultWithData.Item1;
            var outputData = resultWithData.Item2;

            if (result.Authenticated)
            {
                Logger.Trace("TOTP hard token authenticated successfully: {0}", hardTokenData.SerialNumber);

                var clone = hardTokenData.Clone();
                // This trace runs before the assignment, so the clone's old counter is what it
                // logs as "before".
                Logger.Trace("Setting counter (hard token {0}): before={1}, after={2}", hardTokenData.SerialNumber, clone.TimeIntervalCounter, outputData.Counter);
                clone.TimeIntervalCounter = outputData.Counter;

                // The drift is reset to the gap between the middle of the interval the code treats
                // as used and an estimated generation time ten seconds before the server time.
                // Example: serverTime 1000, interval 30 and output counter 34 give generationTime
                // 990 and a used interval of 990 to 1020. Its middle is 1005, so the new drift is
                // 15.
                if (BindingConfig.TimeBasedAutoResyncEnabled_Hard)
                {
                    // args: generation_time, used_interval (begin, end, middle)
                    var generationTime = serverTime - 10; // estimated time of generating the response; server_time - tolerance_backwards
                    var usedIntervalBegin = (outputData.Counter - 1)*hardTokenData.TimeIntervalSeconds;
                    var usedIntervalEnd = outputData.Counter*hardTokenData.TimeIntervalSeconds;
                    var usedIntervalMiddle = (usedIntervalBegin + usedIntervalEnd)/2;

                    Logger.Trace("Automatic drift update: generationTime={0}, usedIntervalBegin={1}, usedIntervalEnd={2}, usedIntervalMiddle={3}",
                        generationTime, usedIntervalBegin, usedIntervalEnd, usedIntervalMiddle);

                    var newDrift = usedIntervalMiddle - generationTime;

                    Logger.Trace("Changing drift (hard token {0}): before={1}, after={2}", hardTokenData.SerialNumber, clone.TimeDriftSeconds, newDrift);
                    clone.TimeDriftSeconds = newDrift;
                }

                // Counter and, when changed, drift are written together in one update while the
                // serial number lock is still held.
                _storage.Get().hardTokenStorage.UpdateHardToken(clone);

                Logger.Debug("Authentication succeeded for TOTP hard token '{0}'.", hardTokenData.SerialNumber);
            }
            else
            {
                Logger.Debug("Authentication failed for TOTP hard token '{0}'.", hardTokenData.SerialNumber);
            }
            return result;
        }
    }
}
