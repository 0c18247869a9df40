/*
 * Finds where a hardware token's sequence currently stands from two consecutive OTPs, and returns
 * an updated copy of the token record, or None when no position fits. ResynchronizeHardToken picks
 * the HOTP or TOTP path by runtime type. Both paths build OtpData from the stored secret, hash
 * algorithm and length, then call Match, which walks the generator forward looking for the first
 * OTP followed directly by the second. This class holds no storage and only returns the copy.
 */
using System;
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.HardTokens;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.Authentication
{
    public class HardTokenResynchronizer
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly OtpGenerator _generator = new OtpGenerator();

        public Utilities.Collections.Option<HardTokenData> ResynchronizeHardToken(HardTokenData hardTokenData, string firstOtp, string secondOtp, DateTime submitTime)
        {
            var hotpHardTokenData = hardTokenData as HOTPHardTokenData;
            if (hotpHardTokenData != null)
            {
                return Resynchronize_HOTP(hotpHardTokenData, firstOtp, secondOtp);
            }

            var totpHardTokenData = hardTokenData as TOTPHardTokenData;
            if (totpHardTokenData != null)
            {
                return Resynchronize_TOTP(totpHardTokenData, firstOtp, secondOtp, submitTime);
            }

            Logger.Debug("Hard token with type '{0}' is not supported", hardTokenData.GetType().FullName);
            throw new InvalidOperationException(String.Format("Hard token with type '{0}' is not supported", hardTokenData.GetType().FullName));

        }

        Utilities.Collections.Option<HardTokenData> Resynchronize_HOTP(HOTPHardTokenData hotpHardTokenData, string firstOtp, string secondOtp)
        {
            Logger.Trace("Resynchronize HOTP");

            var initialData = new OtpData(hotpHardTokenData.SharedSecret, hotpHardTokenData.Counter, hotpHardTokenData.HashAlgorithm, hotpHardTokenData.OTPLength);
            // Up to 10000 positions from the stored counter are tried. Match returns the generator
            // state after the second OTP, and that state's counter is what the clone stores.
            return Match(initialData, firstOtp, secondOtp, 10000).Map(data =>
            {
                Logger.Trace("HOTP hard token synchronization - counter: {0}", data.Counter);
                var clone = hotpHardTokenData.Clone();
                clone.Counter = data.Counter;
                return (HardTokenData)clone;
            });
        }

        Utilities.Collections.Option<HardTokenData> Resynchronize_TOTP(TOTPHardTokenData totpHardTokenData, string firstOtp, string secondOtp, DateTime submitTime)
        {
            Logger.Trace("Resynchronize TOTP: {0}", submitTime);

            var totpTimeInterval = totpHardTokenData.TimeIntervalSeconds;
            var timeComparisonTolerance = 10;

            // The server-side moment of the second OTP is estimated as the submit time minus one
            // interval and a 10-second tolerance. Example: a submit at Unix 100000 with a
            // 30-second interval gives 99960 and a starting interval of 3332.
            var secondOtpAppearTime_ServerTime = DateTimeUtils.ToUnixTime(submitTime) - totpTimeInterval - timeComparisonTolerance;
            Logger.Trace("secondOtpAppearTime_ServerTime: {0}", secondOtpAppearTime_ServerTime);

            var currentInterval = secondOtpAppearTime_ServerTime / totpHardTokenData.TimeIntervalSeconds;
            // The search radius in intervals is the maximum resync time divided by the interval
            // length; a maximum of 3600 seconds with 30-second intervals would give 120.
            var maxTimeIntervalDiff = (long) WELVALIA.Constants.WELVALIAConstants.AlrilixTimeBasedSync_MaxResyncTime.TotalSeconds /
                                      totpHardTokenData.TimeIntervalSeconds;

            Logger.Trace("Searching: currentInterval={0}, maxTimeIntervalDiff={1}", currentInterval, maxTimeIntervalDiff);

            // Each round tries the interval i steps before the estimate, then i steps after, with
            // one attempt each, so only exact starting intervals are tested. At i = 0 the second
            // try repeats the first interval. The loop runs one step past the radius and returns
            // at the first match.
            for (var i = 0L; i <= maxTimeIntervalDiff + 1; i++)
            {
                Utilities.Collections.Option<OtpData> matchedData = new Utilities.Collections.None<OtpData>();

                if (!matchedData.HasValue)
                {
                    var initialData = new OtpData(totpHardTokenData.SharedSecret, currentInterval - i, totpHardTokenData.HashAlgorithm, totpHardTokenData.OTPLength);
                    matchedData = Match(initialData, firstOtp, secondOtp, 1);
                }

                if (!matchedData.HasValue)
                {
                    var initialData = new OtpData(totpHardTokenData.SharedSecret, currentInterval + i, totpHardTokenData.HashAlgorithm, totpHardTokenData.OTPLength);
                    matchedData = Match(initialData, firstOtp, secondOtp, 1);
                }

                if (matchedData.HasValue)
                {
                    // The matched state sits after the second OTP, so the first OTP's interval is
                    // two below it. Continuing the example, a match starting at 3330 returns
                    // counter 3332. That puts the first OTP at 3330 * 30 = 99900 and gives a drift
                    // of 99900 - 99960 = -60.
                    var firstOtpCounter = matchedData.Value.Counter - 2;
                    Logger.Trace("firstOtpCounter: {0}", firstOtpCounter);

                    var firstOtpAppearTime_HardTokenTime = firstOtpCounter* totpHardTokenData.TimeIntervalSeconds;
                    Logger.Trace("firstOtpAppearTime_HardTokenTime: {0}", firstOtpAppearTime_HardTokenTime);

                    var currentDrift = firstOtpAppearTime_HardTokenTime - secondOtpAppearTime_ServerTime;
                    Logger.Trace("TOTP hard token synchronization - time drift (hard token {0}): {1}", totpHardTokenData.SerialNumber, currentDrift);

                    var driftAbs = Math.Abs(currentDrift);
                    // A match whose drift exceeds the maximum resync time ends the whole search
                    // with None; no further intervals are tried.
                    if (driftAbs > (long) WELVALIA.Constants.WELVALIAConstants.AlrilixTimeBasedSync_MaxResyncTime.TotalSeconds)
                    {
                        return new Utilities.Collections.None<HardTokenData>();
                    }
                                
                    var clone = totpHardTokenData.Clone();
                    clone.TimeDriftSeconds = currentDrift;
                    clone.TimeIntervalCounter = matchedData.Value.Counter;

                    return new Utilities.Collections.Some<HardTokenData>(clone);
                }

            }

            return new Utilities.Collections.None<HardTokenData>();
        }

        /// <summary>
        /// Each attempt generates one OTP from the current state and then advances to the state
        /// Generate returns. When the OTP equals the first one, the very next generated OTP must
        /// equal the second. If it does not, the walk continues from the state after the first.
        /// Comparisons use ordinal string equality.
        /// </summary>
        Utilities.Collections.Option<OtpData> Match(OtpData initialOtpData, string firstOtp, string secondOtp, int attempts)
        {
            var currentMatchData = initialOtpData;
            for (var currentAttempt = attempts; currentAttempt > 0; currentAttempt--)
            {
                var firstGenRes = _generator.Generate(currentMatchData);
                if (firstGenRes.Item1 == firstOtp)
                {
                    Logger.Trace("First OTP matches for hard token counter resynchronization.");

                    var secondGenRes = _generator.Generate(firstGenRes.Item2);
                    if (secondGenRes.Item1 == secondOtp)
                    {
                        Logger.Trace("Second OTP matches for hard token counter resynchronization.");
                        return Utilities.Collections.Option.Create(secondGenRes.Item2);
                    }
                }
                currentMatchData = firstGenRes.Item2;
            }

            return new Utilities.Collections.None<OtpData>();
        }
    }
}
