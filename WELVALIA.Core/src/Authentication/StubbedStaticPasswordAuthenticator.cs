/*
 * Answers authentication requests from fixed values without contacting any directory. An NTLM
 * request succeeds only when both its challenge and its response equal the built-in byte arrays,
 * and it then returns the built-in keys and success string. A plaintext request succeeds for any
 * username whose password is one of three literals.
 */
using System;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
    public class StubbedStaticPasswordAuthenticator : IStaticPasswordAuthenticator
    {
        // ReSharper disable once InconsistentNaming
        private readonly byte[] DefaultChallenge = new byte[]
        {
            0xe0, 0x61, 0xf3, 0x27,
            0x56, 0xef, 0x1f, 0xcd
        };

        private readonly byte[] DefaultNTResponse = new byte[]
        {
            0x6d, 0x80, 0x1e, 0x8a, 0x0e, 0xbc, 0x68, 0x0a, 0xbe, 0x3b, 0x02, 0x18, 0x4e, 0x99, 0x8b, 0x87,
            0xd7, 0x2e, 0xa1, 0xa0, 0x57, 0x95, 0x38, 0x8d
        };

        // ReSharper disable once InconsistentNaming
        private readonly byte[] DefaultMPPEKeys = new byte[]
        {
            0x3f, 0xf5, 0xd3, 0x04, 0x94, 0x48, 0x87, 0xce, 0x03, 0x5B, 0x64,
            0x44, 0xae, 0xBA, 0xA6, 0x79, 0x8E, 0x40, 0xcb, 0x86, 0x2a, 0xa9,
            0x42, 0xb5, 0x3F, 0xbc, 0xd5, 0xba, 0x9a, 0x2e, 0x41, 0xcd
        };

        private const string MsCHAPv2SuccessConstant = "S=66B88DEAD74A8444046FF1725BC85482E209DD7F";

        public AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap)
        {
            // A null challenge or response fails before any comparison. Failure results here leave
            // the keys and success string unset, unlike the AD authenticator's failure result.
            if (ap.Challenge == null || ap.MsChapV2Response == null)
            {
                return new AuthResult { Authenticated = false };
            }
            // Both arrays must match byte for byte and in length, for example a challenge one byte
            // shorter fails.
            if (ByteArrayCompare(ap.Challenge, DefaultChallenge) && ByteArrayCompare(ap.MsChapV2Response, DefaultNTResponse))
            {
                return new AuthResult { Authenticated = true, MsChapV2Keys = DefaultMPPEKeys, MsChapV2Success = MsCHAPv2SuccessConstant };
            }
            return new AuthResult { Authenticated = false };
        }

        public bool AuthenticatePlaintextPassword(string username, string password)
        {
            // The username is ignored, and the comparison is exact and case-sensitive, so
            // "password123" fails.
            return (password == "Password123" || password == "a password with some spaces" || password == "clientPass");
        }

        private static bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            // Structural equality compares arrays element by element rather than by reference.
            // Arrays of different length are never equal.
            return ((System.Collections.IStructuralEquatable)a1).Equals(a2, System.Collections.StructuralComparisons.StructuralEqualityComparer);
        }
    }
}
