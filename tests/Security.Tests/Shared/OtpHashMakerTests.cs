using WELVALIA.Utilities;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>The offline OTP cache: the core hashes the OTPs, the logon side checks them.</summary>
    public class OtpHashMakerTests
    {
        [Fact]
        public void An_offline_OTP_hash_is_base64_SHA256_of_the_OTP_followed_by_the_salt()
        {
            // SHA-256 of "042917S-1-5-21-1004", worked out independently
            Assert.Equal("Fcz4rTKAwwsxN2L1TxpCupX6K9NcsbTB9Lon+7u1vJY=", new OtpHashMaker().Compute("042917", "S-1-5-21-1004"));
        }
    }
}
