/*
 * Drives the two-factor module end to end over HTTP: each test logs on through the site's forms
 * logon with a cookie container, then requests OWA pages and reads the status code, the Location
 * header and the cookies. OwaFixture starts one CoreStandIn and one SiteHost pointed at the core's
 * port, and shares them across the class. Because the fixture outlives each test, the test
 * constructor clears every core collection the tests configure. Each test then sets core state
 * (users without 2FA, SMS users, OWA settings, faults) before the request that makes the module
 * call the core.
 */
extern alias shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using WELVALIA.Services.Interfaces.DTOs;
using shared::WELVALIA.Services.Interfaces.Exceptions;
using Xunit;

namespace Owa.Tests
{
    /// <summary>
    /// The core stand-in and the example OWA site under the example host, shared by the tests.
    /// </summary>
    public sealed class OwaFixture : IDisposable
    {
        /// <summary>
        /// Keys into the core's UsersBySid, which the test constructor fills with user names before
        /// each test.
        /// </summary>
        public const string User1Sid = "S-1-5-21-3623811015-3361044348-30300820-1013";
        public const string User2Sid = "S-1-5-21-3623811015-3361044348-30300820-1014";

        public CoreStandIn Core { get; } = new CoreStandIn();
        public SiteHost Site { get; }

        public OwaFixture()
        {
            // SiteHost needs the core's port to point the site's connector at it, so Core must
            // exist first; the property initializer runs before this constructor body does.
            Site = new SiteHost(Core.Port);
        }

        public void Dispose()
        {
            // The site host is stopped before the core it calls is closed.
            Site.Dispose();
            Core.Dispose();
        }
    }

    /// <summary>
    /// TwoFactorModule as Exchange's OWA runs it: a forms-logged-in OWA user (the Exchange stand-in
    /// hands the module the user's SID) against the core's older net.tcp services, answered as an
    /// unactivated core answers them. The 2FA cookie is given only to users allowed without 2FA.
    /// </summary>
    public class OwaModuleTests : IClassFixture<OwaFixture>
    {
        /// <summary>
        /// Name of the 2FA cookie the module sets; AuthCookieOf looks it up by this name, and Job3
        /// checks that logoff expires it.
        /// </summary>
        private const string AuthCookie = "ESETSECAUTH_authenticated";
        private const string OtpPage = "/esetsecauth_logon_owa_2013.aspx";
        private const string AsyncOtp = "esetsecauth_asyncotp.aspx";

        private readonly OwaFixture _fixture;
        private readonly CoreStandIn _core;

        public OwaModuleTests(OwaFixture fixture)
        {
            _fixture = fixture;
            _core = fixture.Core;
            // xUnit creates a new instance of this class for every test but keeps the fixture, so
            // this reset runs before each test and no test sees another's core state.
            _core.UsersBySid.Clear();
            _core.UsersBySid[OwaFixture.User1Sid] = "user1";
            // user2's SID maps to a name starting with SM_, which
            // ExchangeSystemMailboxPassesWithoutOtp expects to get in without an OTP.
            _core.UsersBySid[OwaFixture.User2Sid] = "SM_0123456789abcdef0";
            _core.UsersWithout2Fa.Clear();
            _core.SmsUsers.Clear();
            _core.OwaSettings.Clear();
            _core.Faults.Clear();
            // SmsSentTo is read as a queue, so it is drained by dequeuing until it is empty.
            while (_core.SmsSentTo.TryDequeue(out _)) { }
        }

        /// <summary>
        /// Posts the credentials to the forms logon and asserts a 302, so a failed logon stops the
        /// test here. The logon cookies go into the given container, which later requests on the
        /// returned client reuse.
        /// </summary>
        private HttpClient LogOn(CookieContainer cookies, string user = "EXAMPLE\\user1", string password = "password1")
        {
            var client = _fixture.Site.CreateClient(cookies);
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "user", user }, { "password", password } });
            using (var response = client.PostAsync("auth/logon.aspx", form).Result)
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            }
            return client;
        }

        private static string PostOtp(HttpClient client, string otp)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "otp", otp } });
            // .Result blocks on the async call; every helper here is synchronous, so the tests run
            // their requests strictly in order.
            using (var response = client.PostAsync(AsyncOtp, form).Result)
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        private static HttpResponseMessage Get(HttpClient client, string path)
        {
            return client.GetAsync(path).Result;
        }

        private Cookie AuthCookieOf(CookieContainer cookies)
        {
            // Returns null when the container holds no cookie of this name for the site's base
            // URI. The tests rely on this to show that the cookie was never set or has expired.
            return cookies.GetCookies(_fixture.Site.BaseUri)[AuthCookie];
        }

        [Fact]
        public void Job1_OwaPageIsRedirectedToOtpPage()
        {
            var client = LogOn(new CookieContainer());
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // The requested path and its empty query are URL-encoded into the return parameter
                // with lowercase escapes: "/Default.aspx?" becomes "%2fDefault.aspx%3f".
                Assert.Equal(OtpPage + "?return=%2fDefault.aspx%3f", response.Headers.Location.OriginalString);
            }
        }

        /// <summary>
        /// The core refuses the OTP at its licence check; the user sees why and stays out.
        /// </summary>
        [Fact]
        public void Job2_AsyncOtpIsRefusedWithTheLicenceFault()
        {
            var cookies = new CookieContainer();
            var client = LogOn(cookies);

            // With no fault configured, the core's answer to the OTP check carries its licence
            // fault. The module returns that fault as JSON with Authentication set to false, and
            // sets no cookie.
            Assert.Equal(@"{""Authentication"":""false"", ""Error"":""The license for this installation of ALRILIX has expired or has been disabled.  Please contact your system administrator.""}", PostOtp(client, "123456"));
            Assert.Null(AuthCookieOf(cookies));
            // Without the cookie, the next page request is sent back to the OTP page.
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.StartsWith(OtpPage, response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public void Job3_LogoffUrlExpiresCookie()
        {
            // A user without 2FA gets the cookie on the first page request, which gives the logoff
            // URL a cookie to expire.
            _core.UsersWithout2Fa.Add("user1");
            var cookies = new CookieContainer();
            var client = LogOn(cookies);
            Get(client, "Default.aspx").Dispose();
            Assert.NotNull(AuthCookieOf(cookies));

            using (var response = Get(client, "logoff.owa"))
            {
                // The logoff response carries a Set-Cookie for the auth cookie. The container then
                // drops the cookie, so AuthCookieOf returns null.
                Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(AuthCookie + "="));
            }
            Assert.Null(AuthCookieOf(cookies));
        }

        [Fact]
        public void Job4_PagesAndBrandingAreServedFromTheModule()
        {
            var client = LogOn(new CookieContainer());
            // The leading slash is trimmed so that, like every other request here, the path is
            // relative to the client's base address.
            using (var response = Get(client, OtpPage.TrimStart('/') + "?return=%2fDefault.aspx%3f"))
            {
                string page = response.Content.ReadAsStringAsync().Result;
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("name=\"otp\"", page);
                // The page posts the OTP to the async handler at the site root and links the
                // branding stylesheet; the next two requests fetch module-served resources.
                Assert.Contains("'/" + AsyncOtp + "'", page);
                Assert.Contains("href=\"/esetsecauth_branding.owa.css\"", page);
            }
            using (var response = Get(client, "esetsecauth_branding.owa.css"))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.StartsWith("body {", response.Content.ReadAsStringAsync().Result);
            }
            // The error page shows the decoded query value, so "Some+error" appears as "Some
            // error".
            using (var response = Get(client, "esetsecauth_error_owa_2013.aspx?error=Some+error"))
            {
                Assert.Contains("<p id=\"error\">Some error</p>", response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void CookieIsBoundToOwaSession()
        {
            _core.UsersWithout2Fa.Add("user1");
            var cookies = new CookieContainer();
            var client = LogOn(cookies);
            Get(client, "Default.aspx").Dispose();
            Assert.NotNull(AuthCookieOf(cookies));

            // Another OWA session (as after a new logon) with the same 2FA cookie, once the user
            // needs 2FA.
            _core.UsersWithout2Fa.Clear();
            // An OutlookSession cookie with a fresh random value gives the next request a
            // different session, while the earlier auth cookie stays in the container. The module
            // still redirects to the OTP page, so that cookie does not carry over to the new
            // session.
            cookies.Add(_fixture.Site.BaseUri, new Cookie("OutlookSession", Guid.NewGuid().ToString("N")));
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.StartsWith(OtpPage, response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public void UserWithout2FaGetsInOnlyWhileOwaAllowsIt()
        {
            _core.UsersWithout2Fa.Add("user1");

            var cookies = new CookieContainer();
            var client = LogOn(cookies);
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
            Assert.NotNull(AuthCookieOf(cookies));

            // Turning AllowNon2FaUsers off makes the same user, on a fresh logon and an empty
            // cookie container, go to the OTP page instead.
            _core.OwaSettings["AllowNon2FaUsers"] = "false";
            client = LogOn(new CookieContainer());
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.StartsWith(OtpPage, response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public void SmsOtpIsSentOnlyToSmsUsers()
        {
            // A page request for a user not in SmsUsers sends no SMS. After user1 is added, the
            // next fresh logon sends exactly one SMS, to user1.
            Get(LogOn(new CookieContainer()), "Default.aspx").Dispose();
            Assert.Empty(_core.SmsSentTo);

            _core.SmsUsers.Add("user1");
            Get(LogOn(new CookieContainer()), "Default.aspx").Dispose();
            Assert.Equal(new[] { "user1" }, _core.SmsSentTo.ToArray());
        }

        [Fact]
        public void ExchangeSystemMailboxPassesWithoutOtp()
        {
            var client = LogOn(new CookieContainer(), "EXAMPLE\\user2", "password2");
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }

        [Fact]
        public void CoreErrorsReachTheUser()
        {
            var client = LogOn(new CookieContainer());
            _core.SmsUsers.Add("user1");
            // The fault makes the core's SendSmsOtp fail for this SMS user, so the first page
            // request is redirected to the error page rather than the OTP page.
            _core.Faults["SendSmsOtp"] = new WelvaliaInsufficientSmsCredits(false);
            using (var response = Get(client, "Default.aspx"))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // The fault's message is URL-encoded, and the comma escape is lowercased to %2c to
                // match the lowercase escapes in the Location the module sends.
                Assert.Equal("/esetsecauth_error_owa_2013.aspx?error=" + WebUtility.UrlEncode(new WelvaliaInsufficientSmsCredits(false).Message).Replace("%2C", "%2c"),
                    response.Headers.Location.OriginalString);
            }
        }
    }
}
