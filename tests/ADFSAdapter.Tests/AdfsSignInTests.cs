/*
 * Drives sign-ins through the shared CoreAndHost fixture: each test asks for a user's page, then
 * posts that page's form and checks the HTML that comes back. The core, the host and the adapter
 * setting live across all three tests, so the test that turns off sign-in without 2FA turns it
 * back on in a finally block.
 */
using Xunit;

namespace ADFSAdapter.Tests
{
    /// <summary>
    /// Sign-ins through the example host (AD FS's part: BeginAuthentication, then
    /// TryEndAuthentication with the posted form) against the core.
    /// </summary>
    public class AdfsSignInTests : IClassFixture<CoreAndHost>
    {
        private readonly CoreAndHost _fixture;

        public AdfsSignInTests(CoreAndHost fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void AUserWithout2FaIsSignedInWithoutASecondFactorWhileTheAdapterAllowsIt()
        {
            // The fixture's user has no 2FA method and the adapter allows such users, so no OTP
            // field is shown and an empty post is enough.
            string page = _fixture.SignIn(@"EXAMPLE\alice");
            Assert.DoesNotContain("name=\"otp\"", page);

            Assert.Contains("Authenticated: http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod = http://schemas.microsoft.com/ws/2012/12/authmethod/otp",
                _fixture.Post(page, ""));
        }

        [Fact]
        public void OtherwiseTheOtpFormIsShownAndAWrongOtpShowsItAgainWithTheError()
        {
            // This first sign-in comes before AllowNon2FaUsers, which uses Single and so needs
            // exactly one adapter known to the core.
            _fixture.SignIn(@"EXAMPLE\alice");
            _fixture.AllowNon2FaUsers(false);
            try
            {
                string page = _fixture.SignIn(@"EXAMPLE\alice");
                Assert.Contains("<h2>Enter OTP</h2><p>Enter the OTP generated on your device or delivered via SMS text.</p>", page);
                Assert.DoesNotContain("id=\"error\"", page);

                // A wrong OTP keeps the form and adds the error block.
                string again = _fixture.Post(page, "&otp=000000");
                Assert.Contains("<div id=\"error\" class=\"error\">", again);
                Assert.Contains("name=\"otp\"", again);
                Assert.DoesNotContain("Authenticated", again);
            }
            finally
            {
                _fixture.AllowNon2FaUsers(true);
            }
        }

        [Fact]
        public void AUserWhoseDomainIsNotFoundGetsTheErrorPage()
        {
            string page = _fixture.SignIn(@"OTHER\alice");

            Assert.Contains("<div id=\"error\" class=\"error\">An internal server error has occurred. Please try again.</div>", page);
            Assert.DoesNotContain("name=\"otp\"", page);
        }
    }
}
