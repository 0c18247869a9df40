/*
 * A test double for IExternalPasswordAuthenticator that accepts only fixed inputs and counts
 * rejections. The MS-CHAPv2 path succeeds only when both the challenge and the response equal the
 * stored byte arrays, and then returns fixed keys and a fixed success string. The plaintext path
 * succeeds for a fixed set of passwords. Every rejection in either method increments one shared
 * counter under a lock, and Failures reads that counter.
 */
namespace WELVALIA.Core.Authentication
{
    using System;
    using System.Collections;
    using WELVALIA.Services.Interfaces.DTOs;

    /// <summary>
    /// A stub implementation of IExternalPasswordAuthenticator you can use in automated tests.
    /// Utilizes default valid values for MsCHAPv2 authentication tests.
    /// Plaintext authentication succeeds for the passwords "Password123", "a password with some spaces"
    /// and "clientPass".
    /// </summary>
    public class StubbedExternalPasswordAuthenticator : IExternalPasswordAuthenticator
    {
        /// <summary>
        /// 8-byte challenge that an incoming request must equal byte for byte.
        /// </summary>
        private readonly byte[] DefaultChallenge = new byte[] { 0xe0, 0x61, 0xf3, 0x27, 0x56, 0xef, 0x1f, 0xcd };
        /// <summary>
        /// 24-byte response that is accepted only together with the challenge above.
        /// </summary>
        private readonly byte[] DefaultNTResponse = new byte[]
            {
                0x6d, 0x80, 0x1e, 0x8a, 0x0e, 0xbc, 0x68, 0x0a, 0xbe, // 9
                0x3b, 0x02, 0x18, 0x4e, 0x99, 0x8b, 0x87, 0xd7, 0x2e, // 18
                0xa1, 0xa0, 0x57, 0x95, 0x38, 0x8d // 24
            };
        /// <summary>
        /// 32 bytes returned as MsChapV2Keys on a successful MS-CHAPv2 check.
        /// </summary>
        private readonly byte[] DefaultMPPEKeys = new byte[]
            {
                0x1f, 0xc3, 0xb8, 0x16, 0xb5, 0x0b, 0x84, 0x9a, 0x39, 0x39, 0x21, 0x6a, 0xb5, 0x85, 0x87, 0x37,
                0x99, 0x65, 0xb5, 0xbb, 0x6c, 0xd9, 0x38, 0xce, 0x24, 0xdc, 0xdd, 0xe2, 0xc8, 0x1e, 0x03, 0xf8
            };

        private const string MsCHAPv2SuccessConstant = "S=66B88DEAD74A8444046FF1725BC85482E209DD7F";

        // Guards the failure counter against concurrent updates.
        private readonly object failuresLock = new object();
        /// <summary>
        /// Only ever incremented here, and never reset.
        /// </summary>
        private int failures = 0;
        public int Failures
        {
            get
            {
                // Locking the read keeps it consistent with increments made on other threads.
                lock (failuresLock)
                {
                    return failures;
                }
            }
        }

        public AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap, UserRealm_WithRegParams realm)
        {
            // A missing challenge or response counts as a failure before any comparison is
            // attempted.
            if (ap.Challenge == null || ap.MsChapV2Response == null)
            {
                lock (failuresLock)
                {
                    ++failures;
                }
                return new AuthResult { Authenticated = false };
            }

            // Compares contents, not references, and both arrays must match for success.
            if (ByteArrayCompare(ap.Challenge, DefaultChallenge) &&
                ByteArrayCompare(ap.MsChapV2Response, DefaultNTResponse))
            {
                return new AuthResult
                {
                    Authenticated = true,
                    MsChapV2Keys = DefaultMPPEKeys,
                    MsChapV2Success = MsCHAPv2SuccessConstant,
                };
            }
            else
            {
                lock (failuresLock)
                {
                    ++failures;
                }
                return new AuthResult { Authenticated = false };
            }
        }

        public bool AuthenticatePlaintextPassword(string username, string password, UserRealm_WithRegParams realm)
        {
            // Comparison is exact and case-sensitive with spaces kept; username and realm do not
            // affect the result.
            bool success = password == "Password123"                 ||
                           password == "a password with some spaces" ||
                           password == "clientPass";

            if (!success)
            {
                lock (failuresLock)
                {
                    ++failures;
                }
            }

            return success;
        }

        static bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            // Structural equality requires the same length and the same bytes in order; a1 must be
            // non-null, which the null check above guarantees.
            return ((IStructuralEquatable)a1).Equals(a2, StructuralComparisons.StructuralEqualityComparer);
        }
    }
}
