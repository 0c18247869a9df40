/*
 * Builds orders of candidate counters and tries each counter's generated OTP against a password,
 * either directly or through MS-CHAPv2. GetCounters gives a plain ascending range, while
 * GetCountersAround works outward from a base counter. MatchInWindow takes either sequence lazily
 * and stops at the first hit, so later counters are never generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NLog;

using WELVALIA.Utilities.Collections;
using DTOs = WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication.Otp
{
    public static class OtpMatcher
    {
        #region Common

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Inclusive and lazy; it yields nothing when firstCounter exceeds lastCounter. The trace
        /// runs only once enumeration starts.
        /// </summary>
        public static IEnumerable<Int64> GetCounters(Int64 firstCounter, Int64 lastCounter)
        {
            Logger.Trace("GetCounters: firstCounter={0}, lastCounter={1}", firstCounter, lastCounter);

            for (var counter = firstCounter; counter <= lastCounter; counter++)
            {
                yield return counter;
            }
        }

        /// <summary>
        /// Yields base, base-1, base+1, base-2, base+2 and so on inside [first, last], skipping
        /// values below notBefore; if base is outside the range, it yields nothing. E.g. base 100,
        /// range 98–101, notBefore 99 gives 100, 99, 101.
        /// </summary>
        public static IEnumerable<Int64> GetCountersAround(Int64 baseCounter, Int64 firstCounter, Int64 lastCounter, Int64 notBefore)
        {
            Logger.Trace("GetCounters: baseCounter={0}, firstCounter={1}, lastCounter={2}, notBefore={3}", baseCounter, firstCounter, lastCounter, notBefore);

            if (firstCounter <= baseCounter && baseCounter <= lastCounter)
            {
                if (baseCounter >= notBefore)
                {
                    yield return baseCounter;
                }

                for (long diff = 1; ; ++diff)
                {
                    bool yielded = false;

                    if ((baseCounter - diff) >= firstCounter)
                    {
                        if ((baseCounter - diff) >= notBefore)
                        {
                            yield return (baseCounter - diff);
                        }
                        // The side counts as in range even when its value was skipped for
                        // notBefore, so the search keeps widening toward the other side.
                        yielded = true;
                    }

                    if ((baseCounter + diff) <= lastCounter)
                    {
                        if ((baseCounter + diff) >= notBefore)
                        {
                            yield return (baseCounter + diff);
                        }
                        yielded = true;
                    }

                    // The loop stops only once both base-diff and base+diff fall outside the
                    // range.
                    if (!yielded)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the next-counter OtpData from the first matching counter, together with the
        /// MS-CHAPv2 success string and keys; it returns None when nothing matches.
        /// </summary>
        public static Option<Tuple<OtpData, string, byte[]>> MatchInWindow(OtpData initialOtpData, OtpGenerator generator, DTOs.CoreAuthParameters ap, IEnumerable<Int64> counters)
        {
            Logger.Trace("Matching in window");

            foreach (var counter in counters)
            {
                Logger.Trace("Matching with counter: {0}", counter);

                var otpData = new OtpData(initialOtpData.SharedSecret, counter, initialOtpData.HashAlgorithm, initialOtpData.OtpLength);
                var generated = generator.Generate(otpData);

                switch (ap.ProtocolType)
                {
                    case WELVALIA.Services.Interfaces.AuthProtocolType.Plaintext:
                        // An exact ordinal comparison after all spaces are removed from the
                        // entered password, so "123 456" matches 123456.
                        if (generated.Item1 == ap.Password.Replace(" ", string.Empty))
                        {
                            // Plaintext has no MS-CHAPv2 data, so the string is empty and the key
                            // array has zero length.
                            return Option.Create(Tuple.Create(generated.Item2, "", Encoding.Unicode.GetBytes("")));
                        }
                        else
                        {
                            continue;
                        }
                    case WELVALIA.Services.Interfaces.AuthProtocolType.MsChapV2:
                        // The client may have typed the code with or without spaces, so both forms
                        // are tried, e.g. 123456 and "123 456", or 12345678 and "123 456 78".
                        var hashedGeneratedOtpCandidates = new List<string>
                        {
                            generated.Item1, // no added spaces
                            String.Join(" ", Regex.Matches(generated.Item1, ".{1,3}").Cast<Match>().Select(m => m.Value).ToArray()) // with added spaces
                        };
                        foreach (var hashedGeneratedOtpCandidate in hashedGeneratedOtpCandidates)
                        {
                            var authResult = Authenticator.AuthenticateMsChapV2(ap, hashedGeneratedOtpCandidate);
                            if (authResult.Authenticated)
                            {
                                return Option.Create(Tuple.Create(generated.Item2, authResult.MsChapV2Success, authResult.MsChapV2Keys));
                            }
                        }
                        continue;
                    default:
                       // An unsupported protocol returns None at the first counter, without trying
                       // the others.
                       return new None<Tuple<OtpData, string, byte[]>>();
                }
            }

            // Reached when the counter sequence is empty or has been used up with no match.
            return new None<Tuple<OtpData, string, byte[]>>();
        }
        #endregion
    }
}
