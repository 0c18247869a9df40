/*
 * Checks a submitted password against the one-time codes that OtpGenerator produces, starting from
 * the stored OtpData and stepping forward through up to 25 successive codes. Each public Validate
 * creates a generator and hands off to a recursive Match. Match generates the next code together
 * with the state that follows it, compares the code, and on a mismatch recurses with that advanced
 * state and one fewer attempt. On success the state after the matched code is returned in place of
 * the input. On failure the original OtpData comes back unchanged.
 */
namespace WELVALIA.Core.Authentication.Otp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using WELVALIA.Services.Interfaces;
    using WELVALIA.Services.Interfaces.DTOs;
    using WELVALIA.Utilities.Collections;

    /// <summary>
    /// Validate whether a password or OTP is valid.
    /// </summary>
    public class OtpValidator
    {
        /// <summary>
        /// Success carries the MS-CHAPv2 success string and keys from the match, which are empty
        /// for plaintext; failure returns the input state untouched.
        /// </summary>
        public Tuple<AuthResult, OtpData> Validate(OtpData otpData, CoreAuthParameters ap)
        {
            var generator = new OtpGenerator();
            // The window is 25 codes ahead of the stored state; a match at step 5 returns state
            // past the fifth code, so codes 1 to 4 can no longer be used.
            var matched = Match(otpData, generator, ap, attemptsLeft: 25);
            if (matched.HasValue)
            {
                return Tuple.Create(
                    new AuthResult
                    {
                        Authenticated = true,
                        MsChapV2Success = matched.Value.Item2,
                        MsChapV2Keys = matched.Value.Item3,
                    },
                    matched.Value.Item1);
            }

            return Tuple.Create(
                new AuthResult { Authenticated = false },
                otpData);
        }

        /// <summary>
        /// Uses the exact string comparison overload; Map and GetOrElse turn the Option into the
        /// true/false tuple.
        /// </summary>
        public Tuple<bool, OtpData> Validate(OtpData otpData, string otp)
        {
            var generator = new OtpGenerator();
            return Match(otpData, generator, otp, attemptsLeft: 25)
                .Map(updated => Tuple.Create(true, updated))
                .GetOrElse(() => Tuple.Create(false, otpData));
        }

        private Option<Tuple<OtpData, string, byte[]>> Match(OtpData otpData, OtpGenerator generator, CoreAuthParameters ap, int attemptsLeft)
        {
            // This stop keeps the recursion bounded: starting from 25, it generates at most 25
            // codes.
            if (attemptsLeft == 0)
            {
                return new None<Tuple<OtpData, string, byte[]>>();
            }

            // Item1 is the code to compare and Item2 is the state after it, which is both the next
            // recursion's input and the returned result.
            var generated = generator.Generate(otpData);
            switch (ap.ProtocolType)
            {
                case AuthProtocolType.Plaintext:
                    // All spaces are stripped from what the user typed, so "123 456" matches the
                    // code "123456".
                    if (generated.Item1 == ap.Password.Replace(" ", string.Empty))
                    {
                        // Plaintext yields no MS-CHAPv2 success string and empty keys.
                        return Option.Create(Tuple.Create(generated.Item2, "", Encoding.Unicode.GetBytes("")));
                    }
                    else
                    {
                        return Match(generated.Item2, generator, ap, attemptsLeft - 1);
                    }
                case AuthProtocolType.MsChapV2:
                    // Candidate spellings of the OTP that the client may have sent
                    var passwordsToMaybeCheck = new List<string> { generated.Item1 };

                    // Insert spaces after each 3rd character and check again
                    passwordsToMaybeCheck.Add(string.Join(" ",
                        Regex.Matches(generated.Item1, @".{1,3}")
                            .Cast<Match>()
                            .Select(m => m.Value)
                            .ToArray()));

                    // MS-CHAPv2 carries a response derived from the password, not the password
                    // itself, so spaces cannot be stripped; both spellings are tried instead, e.g.
                    // "12345678" then "123 456 78", and the first success wins.
                    foreach (var password in passwordsToMaybeCheck)
                    {
                        var result = Authenticator.AuthenticateMsChapV2(ap, password);
                        if (result.Authenticated)
                        {
                            return Option.Create(Tuple.Create(generated.Item2, result.MsChapV2Success, result.MsChapV2Keys));
                        }
                    }
                    // Neither spelling authenticated, so advance to the next code.
                    return Match(generated.Item2, generator, ap, attemptsLeft - 1);
                // Protocols other than plaintext (PAP) and MS-CHAPv2 never authenticate.
                default:
                    return new None<Tuple<OtpData, string, byte[]>>();
            }
        }

        private Option<OtpData> Match(OtpData otpData, OtpGenerator generator, string password, int attemptsLeft)
        {
            if (attemptsLeft == 0)
            {
                return new None<OtpData>();
            }

            var generated = generator.Generate(otpData);
            // Exact comparison with no space stripping, unlike the plaintext (PAP) path.
            if (generated.Item1 == password)
            {
                return Option.Create(generated.Item2);
            }
            else
            {
                // The state advances even on a mismatch, so the returned state reflects how far
                // ahead the match was found.
                return Match(generated.Item2, generator, password, attemptsLeft - 1);
            }
        }

    }
}
