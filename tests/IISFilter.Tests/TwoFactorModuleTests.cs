/*
 * Drives the two-factor filter of a hosted example site end to end over HTTP. Each test logs in
 * through the site's form, then requests protected pages, the one-time-password page or its
 * actions endpoint, and checks status codes, redirects, page text and the per-port 2FA cookie. The
 * non-2FA setting is core state shared by all tests and changed through the management API, so
 * each test that depends on it sets it first rather than relying on test order. Action calls need
 * a token scraped from the OTP page, and the actions endpoint accepts a body split into numbered
 * parts that are joined by request id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace IISFilter.Tests
{
    /// <summary>
    /// The IIS filter in the example site, hosted by the example host and talking to the core. The
    /// core is not activated, so it refuses every OTP; users without 2FA pass as the component's
    /// AllowNon2FaUsers setting says.
    /// </summary>
    public class TwoFactorModuleTests : IClassFixture<SiteHost>
    {
        /// <summary>
        /// The OTP path keeps its leading slash because it is compared verbatim with redirect
        /// Location headers; the actions path has none, so it resolves against the client's base
        /// address, and the page is expected to list it with a slash added.
        /// </summary>
        private const string OtpPage = "/__alrilixInternalContentOtp.aspx";
        private const string ActionsPage = "__alrilixInternalContentWebLoginScreenActions.aspx";

        private readonly SiteHost _site;

        public TwoFactorModuleTests(SiteHost site)
        {
            _site = site;
        }

        /// <summary>
        /// The name ends in the site's port, so the cookie is found only when it is looked up
        /// against the same base URI.
        /// </summary>
        private string CookieName => "ESETSECAUTH_authenticated_" + _site.Port;

        /// <summary>
        /// Posts the login form and expects a 302 redirect; the returned client keeps the login
        /// cookies in the given container, which Has2FaCookie later reads as well.
        /// </summary>
        private HttpClient LoggedIn(CookieContainer cookies, string user = "EXAMPLE\\user1", string password = "password1")
        {
            var client = _site.CreateClient(cookies);
            var login = client.PostAsync("auth/login.aspx?ReturnUrl=%2fDefault.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { { "user", user }, { "password", password } })).Result;
            Assert.Equal(HttpStatusCode.Found, login.StatusCode);
            return client;
        }

        /// <summary>
        /// Sets AllowNon2FaUsers of the filter's registration through the core's management API.
        /// </summary>
        private void AllowNon2FaUsers(bool allow)
        {
            using (var core = new HttpClient { BaseAddress = new Uri(_site.CoreUri) })
            {
                string components = Post(core, "manage/v2/GetComponentSettings", "{\"componentType\":\"iis_owa\"}");
                // Takes the first "Key" string value in the answer, escaped characters included,
                // so it relies on the filter's registration being the first component listed;
                // pasting the value back unchanged keeps its escapes valid in the new JSON.
                string key = Regex.Match(components, "\"Key\":\"((?:[^\"\\\\]|\\\\.)*)\"").Groups[1].Value;
                Post(core, "manage/v2/SetComponentSettings", "{\"componentType\":\"iis_owa\",\"components\":[{\"Info\":{\"Key\":\"" + key + "\"},\"Settings\":{\"AllowNon2FaUsers\":" + (allow ? "true" : "false") + "}}]}");
            }
        }

        /// <summary>
        /// Blocks on the call with .Result, fails the test on any status other than 200 and returns
        /// the body text.
        /// </summary>
        private static string Post(HttpClient client, string path, string json)
        {
            var response = client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Fetching the OTP page issues an actions token for the current session; the regex cuts it
        /// out of the page script and yields an empty string if the page holds none.
        /// </summary>
        private static string Token(HttpClient client)
        {
            string page = client.GetStringAsync(OtpPage + "?returnUrl=%2FDefault.aspx").Result;
            return Regex.Match(page, "token: \"([^\"]+)\"").Groups[1].Value;
        }

        /// <summary>
        /// Sends one part of an action request: parts that share a request id are joined by part
        /// id, and last=1 marks the final one; the raw response is returned so callers can check
        /// the status.
        /// </summary>
        private static HttpResponseMessage Part(HttpClient client, string token, string requestId, int partId, bool last, string data)
        {
            return client.PostAsync(ActionsPage, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "alrilix_web_login_screen_actions_token", token }, { "request_id", requestId },
                { "part_id", partId.ToString() }, { "last", last ? "1" : "0" }, { "data", data },
            })).Result;
        }

        private static string Action(HttpClient client, string token, string method, string parameters = "[]")
        {
            // The whole request goes as a single final part 0 under a fresh GUID, so parts of
            // separate calls never mix.
            return Part(client, token, Guid.NewGuid().ToString(), 0, true, "{\"method\":\"" + method + "\",\"parameters\":" + parameters + "}").Content.ReadAsStringAsync().Result;
        }

        private bool Has2FaCookie(CookieContainer cookies)
        {
            var cookie = cookies.GetCookies(_site.BaseUri)[CookieName];
            // After logoff the cookie still exists with the value "expunged", so that value counts
            // as no cookie.
            return cookie != null && cookie.Value != "expunged";
        }

        [Fact]
        public void ProtectedPage_RedirectsToOtpPage_UnlessTheUserMayPassWithout2Fa()
        {
            AllowNon2FaUsers(false);
            var cookies = new CookieContainer();
            var client = LoggedIn(cookies);

            var denied = client.GetAsync("Default.aspx").Result;
            Assert.Equal(HttpStatusCode.Found, denied.StatusCode);
            Assert.Equal(OtpPage + "?returnUrl=%2FDefault.aspx", denied.Headers.Location.OriginalString);
            Assert.False(Has2FaCookie(cookies));

            // The same session is reused: once the setting is on, the next request passes and sets
            // the 2FA cookie, and the third request is served with that cookie in place.
            AllowNon2FaUsers(true);
            var allowed = client.GetAsync("Default.aspx").Result;
            Assert.Equal(HttpStatusCode.OK, allowed.StatusCode);
            Assert.Contains("Protected page for EXAMPLE\\user1", allowed.Content.ReadAsStringAsync().Result);
            Assert.True(Has2FaCookie(cookies));
            Assert.Equal(HttpStatusCode.OK, client.GetAsync("Default.aspx").Result.StatusCode);
        }

        [Fact]
        public void OtpPage_IsServedFromResources_WithItsPlaceholdersFilled()
        {
            var client = LoggedIn(new CookieContainer());

            string page = client.GetStringAsync(OtpPage + "?returnUrl=%2FDefault.aspx").Result;
            // Filled placeholders show as the actions URL and the logoff link; the two
            // DoesNotContain checks make sure no placeholder marker is left in the page.
            Assert.Contains("actionsUrl: \"/" + ActionsPage + "\"", page);
            Assert.Contains("href=\"/auth/logoff.aspx\"", page);
            Assert.Matches("token: \"[A-Za-z0-9+/=]{172}\"", page);
            Assert.DoesNotContain("__ALRILIX", page);
            Assert.DoesNotContain("__WEB_LOGIN_SCREEN", page);

            // The first src attribute on the page is taken as the script, which must come back as
            // JavaScript naming the start action.
            var script = client.GetAsync(Regex.Match(page, "src=\"([^\"]+)\"").Groups[1].Value).Result;
            Assert.Equal("application/javascript", script.Content.Headers.ContentType.MediaType);
            Assert.Contains("StartTwoFactorAuthentication", script.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void LoginScreenActions_RefuseTheOtp_AndLogInAUserAllowedWithout2Fa()
        {
            AllowNon2FaUsers(false);
            var cookies = new CookieContainer();
            var client = LoggedIn(cookies);
            // One token serves every call below, even across the setting change, because it is
            // tied to the session rather than to the setting.
            string token = Token(client);

            Assert.Contains("\"title\":\"Two-factor authentication\"", Action(client, token, "GetResources"));
            Assert.Contains("\"Whitelisted\":false", Action(client, token, "StartTwoFactorAuthentication"));
            Assert.Contains("\"error\":\"The subscription for this installation", Action(client, token, "Authenticate", "[{\"name\":\"otp\",\"value\":\"123456\"}]"));
            Assert.False(Has2FaCookie(cookies));

            AllowNon2FaUsers(true);
            // With the setting on, starting authentication alone marks the user as whitelisted and
            // sets the cookie, with no OTP sent.
            Assert.Contains("\"Whitelisted\":true", Action(client, token, "StartTwoFactorAuthentication"));
            Assert.True(Has2FaCookie(cookies));
        }

        [Fact]
        public void Logoff_ExpiresThe2FaCookie()
        {
            AllowNon2FaUsers(true);
            var cookies = new CookieContainer();
            var client = LoggedIn(cookies);
            client.GetAsync("Default.aspx").Wait();
            Assert.True(Has2FaCookie(cookies));

            var logoff = client.GetAsync("auth/logoff.aspx").Result;
            // Logoff answers with a Set-Cookie that overwrites the 2FA cookie with "expunged",
            // which the container stores in place of the old value.
            Assert.Contains(logoff.Headers.GetValues("Set-Cookie"), c => c.StartsWith(CookieName + "=expunged;"));
            Assert.False(Has2FaCookie(cookies));
        }

        [Fact]
        public void TwoFaCookie_OfAnotherUser_DoesNotPass()
        {
            AllowNon2FaUsers(true);
            var first = new CookieContainer();
            LoggedIn(first).GetAsync("Default.aspx").Wait();
            // The first user earns the cookie while the setting is on; turning it off afterwards
            // leaves the copied cookie as the second user's only way past the filter.
            AllowNon2FaUsers(false);

            var second = new CookieContainer();
            var client = LoggedIn(second, "EXAMPLE\\user2", "password2");
            // Copies the first user's cookie into the second user's container under the same name
            // and URI; the expected redirect shows that the cookie counts only for the user it was
            // issued to.
            second.Add(_site.BaseUri, first.GetCookies(_site.BaseUri)[CookieName]);
            Assert.Equal(HttpStatusCode.Found, client.GetAsync("Default.aspx").Result.StatusCode);
        }

        [Fact]
        public void Actions_AreRefused_WithAnotherSessionsToken()
        {
            var client = LoggedIn(new CookieContainer());
            string otherToken = Token(LoggedIn(new CookieContainer()));
            // Gives the client's own session a token too, so the refusal below comes from the
            // mismatched token and not from a session that holds none.
            Token(client);

            Assert.Equal("{\"error\":\"Your session has expired.\"}", Action(client, otherToken, "GetResources"));
        }

        [Fact]
        public void ProxiedOwaRequest_FromAWhitelistedClient_IsWhitelisted()
        {
            AllowNon2FaUsers(false);
            using (var core = new HttpClient { BaseAddress = new Uri(_site.CoreUri) })
            {
                Post(core, "manage/v2/SetCoreSettings", "{\"settings\":{\"PerComponentTypeWhitelistEnabled\":true}}");
                // Whitelisting is switched on in the core and for the component type, with one
                // address on the list; the finally block switches the core flag off again so that
                // later tests are not whitelisted.
                Post(core, "manage/v2/SetComponentTypeSettings", "{\"componentTypes\":[{\"Info\":{\"Key\":\"iis_owa\"},\"Settings\":{\"PerComponentTypeWhitelistEnabled\":true,\"PerComponentTypeWhitelistIpList\":\"198.51.100.7\"}}]}");
                try
                {
                    var client = LoggedIn(new CookieContainer());
                    // Exchange's proxy marks the request and lists the addresses it came through.
                    client.DefaultRequestHeaders.Add("msExchProxyUri", "https://mail.example.local/owa");
                    // Only the last entry of the forwarded list is on the whitelist, and it
                    // reaches the filter only through this header, together with the proxy marker.
                    client.DefaultRequestHeaders.Add("X-Forwarded-For", "203.0.113.5, 198.51.100.7");
                    string token = Token(client);

                    Assert.Contains("\"Whitelisted\":true", Action(client, token, "StartTwoFactorAuthentication"));
                }
                finally
                {
                    Post(core, "manage/v2/SetCoreSettings", "{\"settings\":{\"PerComponentTypeWhitelistEnabled\":false}}");
                }
            }
        }

        [Fact]
        public void ActionParts_AreJoinedInOrder_AndASkippedPartIsRefused()
        {
            var client = LoggedIn(new CookieContainer());
            string token = Token(client);
            string data = "{\"method\":\"GetResources\",\"parameters\":[]}";

            // A non-final part is acknowledged with {"response":"1"}; the final part 1 completes
            // the JSON (its first 10 characters, then the rest) and returns the resources.
            Assert.Equal("{\"response\":\"1\"}", Part(client, token, "joined", 0, false, data.Substring(0, 10)).Content.ReadAsStringAsync().Result);
            Assert.Contains("\"strings\":", Part(client, token, "joined", 1, true, data.Substring(10)).Content.ReadAsStringAsync().Result);

            Part(client, token, "skipped", 0, false, data.Substring(0, 10)).Dispose();
            // Going from part 0 straight to part 2 under a new request id leaves part 1 missing,
            // and the endpoint answers 500 instead of joining the parts.
            Assert.Equal(HttpStatusCode.InternalServerError, Part(client, token, "skipped", 2, true, data.Substring(10)).StatusCode);
        }
    }
}
