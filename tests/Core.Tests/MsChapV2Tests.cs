/*
 * Feeds one MS-CHAPv2 exchange with a fixed challenge and peer response through
 * Authenticator.AuthenticateMsChapV2 with the password, then compares the success string and the
 * derived key material with fixed expected values.
 */
using System;
using System.Linq;
using System.Text;
using WELVALIA.Core.Authentication;
using WELVALIA.Services.Interfaces.DTOs;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The MS-CHAPv2 computation the RADIUS check uses, against the test vectors of RFC 2759 and RFC 3079
    /// (user "User", password "clientPass").
    /// </summary>
    public class MsChapV2Tests
    {
        private static byte[] Hex(string s)
        {
            // Reads two hex digits per byte, so "0A1B" gives { 0x0A, 0x1B }; integer division
            // drops an odd trailing digit.
            return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
        }

        [Fact]
        public void RightPasswordGivesAuthenticatorResponseAndKeys()
        {
            var ap = new CoreAuthParameters(null, "User", null)
            {
                Challenge = Hex("D02E4386BCE91226"),
                MsChapV2Response = Hex("82309ECD8D708B5EA08FAA3981CD83544233114A3D85D6DF")
            };

            var result = Authenticator.AuthenticateMsChapV2(ap, "clientPass");

            Assert.True(result.Authenticated);
            Assert.Equal("S=407A5589115FD0D6209F510FE9C04566932CDA56", result.MsChapV2Success);
            // Only the first 16 key bytes are compared with a fixed value; the next line checks
            // the full length of 32.
            Assert.Equal(Hex("8B7CDC149B993A1BA118CB153F56DCCB"), result.MsChapV2Keys.Take(16).ToArray());
            Assert.Equal(32, result.MsChapV2Keys.Length);
        }
    }
}
