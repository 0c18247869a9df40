/*
 * Computes HOTP-style one-time passwords and checks event-based ones. OtpData carries the secret,
 * counter, hash choice and code length. OtpGenerator picks an HMAC from HashAlgorithm or, failing
 * that, from the key length; it hashes the big-endian counter and truncates the digest to a
 * decimal code, returning that code with OtpData advanced by one. OtpValidator_EventBased picks a
 * counter window from the authentication mode and passes it, with a generator, to
 * OtpMatcher.MatchInWindow. It then returns the auth result together with the OtpData to store
 * next.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;

using WELVALIA.Utilities;

namespace WELVALIA.Core.Authentication.Otp
{
    public class OtpData
    {
        readonly public byte[] SharedSecret;
        readonly public Int64 Counter;

        readonly public HashAlgorithmType HashAlgorithm;

        /// <summary>
        /// Six digits unless the four-argument constructor sets another length.
        /// </summary>
        readonly public Int64 OtpLength = 6;

        public OtpData(byte[] sharedSecret, Int64 counter, HashAlgorithmType hashAlgorithm)
        {
            this.SharedSecret = sharedSecret;
            this.Counter = counter;
            this.HashAlgorithm = hashAlgorithm;
        }

        public OtpData(byte[] sharedSecret, Int64 counter, HashAlgorithmType hashAlgorithm, Int64 otpLength)
            : this(sharedSecret, counter, hashAlgorithm)
        {
            this.OtpLength = otpLength;
        }

        /// <summary>
        /// The counter as 8 bytes, most significant byte first whatever the platform byte order;
        /// this is the message the HMAC is computed over.
        /// </summary>
        public byte[] CounterAsBytes
        {
            get
            {
                var counterBytes = BitConverter.GetBytes(Counter);
                if (BitConverter.IsLittleEndian)
                {
                    counterBytes = Enumerable.Reverse(counterBytes).ToArray();
                }
                return counterBytes;
            }
        }
    }

    public class OtpGenerator
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the zero-padded code for otpData.Counter and a copy of otpData whose counter is
        /// one higher, for the caller to store after a successful match.
        /// </summary>
        public Tuple<string, OtpData> Generate(OtpData otpData)
        {
            Debug.Assert(otpData.Counter >= 0, "otpData.Counter >= 0");

           HMAC hmac = null;
           switch (otpData.HashAlgorithm)
            {
                // The enum's default value goes straight to key-length detection without a
                // warning; unknown values log a warning first and then do the same.
                case default(HashAlgorithmType):
                    break;
                case HashAlgorithmType.SHA1:
                    Logger.Trace("OTP generator algorithm: HMAC-SHA1 (from HashAlgorithm)");
                    hmac = new HMACSHA1(otpData.SharedSecret);
                    break;
                case HashAlgorithmType.SHA256:
                    Logger.Trace("OTP generator algorithm: HMAC-SHA256 (from HashAlgorithm)");
                    hmac = new HMACSHA256(otpData.SharedSecret);
                    break;
                case HashAlgorithmType.SHA512:
                    Logger.Trace("OTP generator algorithm: HMAC-SHA512 (from HashAlgorithm)");
                    hmac = new HMACSHA512(otpData.SharedSecret);
                    break;
                default:
                    Logger.Warn("Unknown OTP generator algorithm '{0}', falling back to key length detection", otpData.HashAlgorithm);
                    break;
            }

            if (hmac == null)
            {
                // 20, 32 and 64 bytes are the digest sizes of SHA-1, SHA-256 and SHA-512, so the
                // key length selects the matching HMAC.
                if (otpData.SharedSecret.Length == 20)
                {
                    Logger.Trace("OTP generator algorithm: HMAC-SHA1 (from key length)");
                    hmac = new HMACSHA1(otpData.SharedSecret);
                }
                else if (otpData.SharedSecret.Length == 32)
                {
                    Logger.Trace("OTP generator algorithm: HMAC-SHA256 (from key length)");
                    hmac = new HMACSHA256(otpData.SharedSecret);
                }
                else if (otpData.SharedSecret.Length == 64)
                {
                    Logger.Trace("OTP generator algorithm: HMAC-SHA512 (from key length)");
                    hmac = new HMACSHA512(otpData.SharedSecret);
                }
            }

            // Any other key length with no usable HashAlgorithm throws.
            if (hmac == null)
            {
                Logger.Error("Unable to get HMAC for SharedSecret length: {0}", otpData.SharedSecret.Length);
                throw new System.Exception("Unable to get HMAC");
            }

            byte[] hmacHash;
            using (hmac)
            {
                hmacHash = hmac.ComputeHash(otpData.CounterAsBytes);
            }

            // The low four bits of the last digest byte give an offset of 0–15, so offset+3 is at
            // most 18 and stays inside even the 20-byte SHA-1 digest.
            var offset = hmacHash[hmacHash.Length - 1] & 0xF;
            // Masking the first byte with 0x7F gives a non-negative 31-bit number; with length 6,
            // 1234567 % 1000000 is 234567, and 42 is padded to 000042.
            int otpNum = ((((hmacHash[offset] & 0x7F) << 24) | ((hmacHash[offset + 1] & 0xFF) << 16) | ((hmacHash[offset + 2] & 0xFF) << 8) | (hmacHash[offset + 3] & 0xFF))
                         % (int)Math.Pow(10, otpData.OtpLength));

            var nextOtpData = new OtpData(otpData.SharedSecret, otpData.Counter + 1, otpData.HashAlgorithm, otpData.OtpLength);
            return Tuple.Create(otpNum.ToString(CultureInfo.InvariantCulture).PadLeft((int)otpData.OtpLength, '0'), nextOtpData);
        }
    }

    public class OtpValidator_EventBased
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public Tuple<WELVALIA.Services.Interfaces.DTOs.AuthResult, OtpData> Validate(OtpData otpData, WELVALIA.Services.Interfaces.DTOs.CoreAuthParameters ap, WELVALIA.Services.Interfaces.DTOs.AuthenticationModeAndCounter modeAndCounter)
        {
            Logger.Trace("Validating event-based OTP, mode={0}, counter={1}", modeAndCounter.mode, modeAndCounter.counter);

            // Modes other than the three below leave both bounds at 0, so only counter 0 is tried,
            // and only when the stored counter is also 0.
            Int64 firstCounter = 0;
            Int64 lastCounter = 0;

            // Legacy implementation simply compared password with generated OTP for 25 next counters,
            // Newer implementation uses a counter provided by RADIUS client and tests next 25 counters
            // (In the next version only one counter shoud be sent and more than it should be tested.)
            switch (modeAndCounter.mode)
            {
                case WELVALIA.Services.Interfaces.DTOs.AuthenticationMode.CURRENT_COUNTER:
                    firstCounter = otpData.Counter;
                    // The window holds 25 counters inclusive, e.g. stored 10 tries 10 through 34.
                    lastCounter = otpData.Counter + 25 - 1;
                    break;
                case WELVALIA.Services.Interfaces.DTOs.AuthenticationMode.EXACT_COUNTER:
                    // EXACT_COUNTER and EXACT_COUNTER_ONE_OTP read counter.Value, which throws when no counter was
                    // sent.
                    firstCounter = modeAndCounter.counter.Value;
                    lastCounter = modeAndCounter.counter.Value + 25 - 1;
                    break;
                case WELVALIA.Services.Interfaces.DTOs.AuthenticationMode.EXACT_COUNTER_ONE_OTP:
                    firstCounter = modeAndCounter.counter.Value;
                    lastCounter = modeAndCounter.counter.Value;
                    break;
            }

            var otpGenerator = new OtpGenerator();

            // Counters below the stored one are dropped, so a client-sent counter cannot bring
            // back an older code.
            var result = OtpMatcher.MatchInWindow(otpData, otpGenerator, ap, OtpMatcher.GetCounters(firstCounter, lastCounter).Where(counter => counter >= otpData.Counter));

            if (result.HasValue)
            {
                Logger.Trace("New counter (before fix): {0}", result.Value.Item1.Counter);

                // A match's Item1 already carries the matched counter plus one, e.g. stored 10
                // with a match at 13 gives 14; Max keeps the result from falling below the stored
                // counter.
                var newCounter = Math.Max(result.Value.Item1.Counter, otpData.Counter);

                var newOtpData = new OtpData(result.Value.Item1.SharedSecret, newCounter, result.Value.Item1.HashAlgorithm, result.Value.Item1.OtpLength);
                Logger.Trace("New counter: {0}", newOtpData.Counter);
                var authResult = new WELVALIA.Services.Interfaces.DTOs.AuthResult() { Authenticated = true, MsChapV2Success = result.Value.Item2, MsChapV2Keys = result.Value.Item3 };
                return System.Tuple.Create(authResult, newOtpData);
            }
            else
            {
                // On failure the caller gets back the unchanged OtpData, so the stored counter
                // does not advance.
                return System.Tuple.Create(new WELVALIA.Services.Interfaces.DTOs.AuthResult() { Authenticated = false }, otpData);
            }
        }
    }
}
