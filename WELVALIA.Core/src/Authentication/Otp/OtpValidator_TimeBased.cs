using System;
using NLog;

using WELVALIA.Utilities.Collections;
using DTOs = WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication.Otp
{
    public class OtpValidator_TimeBased
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private long serverTime;
        private int backwardTolerance_forUserDelayAndSystemTimeDiff;
        private int forwardTolerance_forSystemTimeDiff;

        /// <summary>
        /// This class properly handles hash values for a specific time period.
        /// </summary>
        /// <param name="serverTime">The current time in UNIX format. You may add or reduce seconds to account for server time skewing.</param>
        /// <param name="backwardTolerance_forUserDelayAndSystemTimeDiff">
        /// The number of seconds that the code lasts after the time has lapsed.
        /// This is to account for a user's delay on submitting their code (e.g. mistype)
        /// or for a small amount of difference in the system clocks(e.g. 1 or 2 seconds).
        /// </param>
        /// <param name="forwardTolerance_forSystemTimeDiff">
        /// The number of seconds that the code can be active before the period
        /// has officially started. This is to account for (a very) small amount of difference in the
        /// system clocks (e.g. 1 or 2 seconds).
        /// </param>
        public OtpValidator_TimeBased(long serverTime, int backwardTolerance_forUserDelayAndSystemTimeDiff, int forwardTolerance_forSystemTimeDiff)
            // (Note that it doesn't make sense for the drift tolerance for negative skew to be greater that the tolerance for positive skew.)
        {
            this.serverTime = serverTime;
            this.backwardTolerance_forUserDelayAndSystemTimeDiff = backwardTolerance_forUserDelayAndSystemTimeDiff;
            this.forwardTolerance_forSystemTimeDiff = forwardTolerance_forSystemTimeDiff;
        }

        /// <summary>
        /// Counters are time steps of timeIntervalSeconds, offset by the stored drift. Counters
        /// before otpData.Counter are never tried, so a code cannot be accepted twice.
        /// </summary>
        public System.Tuple<DTOs.AuthResult, OtpData> Validate(OtpData otpData, DTOs.CoreAuthParameters ap, long timeIntervalSeconds, long timeDriftSeconds)
        {
           Logger.Trace("Validating time-based OTP, counter={0}, timeIntervalSeconds={1}, timeDriftSeconds={2}", otpData.Counter, timeIntervalSeconds, timeDriftSeconds);

            long tokenTime = serverTime;
            Logger.Trace("Token time: {0}", tokenTime);
            tokenTime = tokenTime + timeDriftSeconds;
            Logger.Trace("Token time after drift: {0}", tokenTime);

            long baseTokenTime = tokenTime;
            // Example: time 1000, interval 30, backward 40, forward 5 gives base 33, first 32,
            // last 33.
            long firstTokenTime = tokenTime - backwardTolerance_forUserDelayAndSystemTimeDiff;
            long lastTokenTime = tokenTime + forwardTolerance_forSystemTimeDiff;

            // Integer division truncates toward zero, so times before the epoch would round toward
            // zero rather than down.
            Int64 baseCounter = (baseTokenTime / timeIntervalSeconds);
            Int64 firstCounter = (firstTokenTime / timeIntervalSeconds);
            Int64 lastCounter = (lastTokenTime / timeIntervalSeconds);
            Logger.Trace("Base: time={0}, counter={1}", baseTokenTime, baseCounter);
            Logger.Trace("First: time={0}, counter={1}", firstTokenTime, firstCounter);
            Logger.Trace("Last: time={0}, counter={1}", lastTokenTime, lastCounter);

            // calculate ±x

            var otpGenerator = new OtpGenerator();

            var result = OtpMatcher.MatchInWindow(otpData, otpGenerator, ap, OtpMatcher.GetCountersAround(baseCounter, firstCounter, lastCounter, otpData.Counter));

            if (result.HasValue)
            {
                // The stored counter becomes the matched counter plus one, because MatchInWindow
                // returns the generator's next OtpData.
                var newOtpData = new OtpData(result.Value.Item1.SharedSecret, result.Value.Item1.Counter, result.Value.Item1.HashAlgorithm, result.Value.Item1.OtpLength);
                Logger.Trace("New counter: {0}", newOtpData.Counter);
                var authResult = new DTOs.AuthResult() { Authenticated = true, MsChapV2Success = result.Value.Item2, MsChapV2Keys = result.Value.Item3 };
                return System.Tuple.Create(authResult, newOtpData);
            }
            else
            {
                // On failure the caller gets its original OtpData back unchanged.
                return Tuple.Create(new DTOs.AuthResult() { Authenticated = false }, otpData);
            }
        }
    }
}
