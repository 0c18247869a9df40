/*
 * Drives the proxy's sign-in and sign-out through a test browser against a shared site fixture,
 * with the fixture's upstream identity provider and service providers as the other SAML parties. A
 * sign-in runs from the service provider's redirect, to the proxy's redirect upstream, to the
 * signed answer posted back and reposted by the proxy's own page. It continues through the 2FA
 * screen's JSON actions and ends at auth_finalize, which yields the signed form for the service
 * provider. SignInUpstream and Action are the shared steps; the token scraped from the 2FA page
 * ties each action to that browser's sign-in. The sign-out tests pass logout forms between the
 * upstream provider and the proxy.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using ITfoxtec.Identity.Saml2.Schemas;
using Newtonsoft.Json.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.WindowsService;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using Xunit;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// The sign-ins as a browser goes through them: the service provider's request, the upstream
    /// identity provider's answer, the 2FA screen, and the signed answer to the service provider.
    /// </summary>
    [Collection(IdentityProviderSite.Collection)]
    public class SignInTests
    {
        /// <summary>
        /// Every proxy address used below is relative to this configuration's path on the site.
        /// </summary>
        private const string Path = IdentityProviderSite.ConfigurationPath;
        private readonly IdentityProviderSite _site;

        public SignInTests(IdentityProviderSite site)
        {
            _site = site;
        }

        /// <summary>
        /// Lets the upstream identity provider answer the request the proxy sent the browser to;
        /// returns the 2FA screen's actions token.
        /// </summary>
        private string SignInUpstream(Browser browser, HttpResponseMessage toUpstream, string nameId)
        {
            // toUpstream is the proxy's answer to the sign-in start; it must be a 302 to the
            // upstream single sign-on address.
            var request = _site.Upstream.ReadAuthnRequest(toUpstream, out string relayState);
            // The answer is addressed to the proxy's login-response endpoint, built from the site
            // address and the configuration path.
            var answer = _site.Upstream.Respond(request, relayState, nameId, _site.SiteUrl + "/" + Path + "/Auth/LoginResponse");
            // The post from the other site is posted again from the proxy's own page.
            var screen = browser.Submit(Browser.ReadForm(browser.Submit(answer)));
            // Takes the first quoted value assigned to that script variable; if nothing matches,
            // Groups[1].Value is an empty string, and that empty token is what Action sends.
            return Regex.Match(screen, "var webLoginScreenActionsToken = '([^']+)'").Groups[1].Value;
        }

        /// <summary>
        /// One action of the 2FA screen, as the page's script posts it.
        /// </summary>
        private static JObject Action(Browser browser, string token, string method, params object[] parameters)
        {
            // The token is appended after the caller's parameters as one more name/value object,
            // so Action(browser, token, "Authenticate", otp) sends the OTP object followed by the
            // token object.
            var body = new JObject
            {
                ["method"] = method,
                ["parameters"] = new JArray(parameters) { new JObject { ["name"] = "alrilix_web_login_screen_actions_token", ["value"] = token } },
            };
            // The reply is parsed as JSON; tests read either its response member or its error
            // member.
            return JObject.Parse(browser.PostJson(Path + "/webloginscreen_handler", body.ToString()));
        }

        [Fact]
        public void ServiceProviderSignInOfUserWithout2FaEndsInSignedResponse()
        {
            using (var browser = _site.CreateBrowser())
            {
                var token = SignInUpstream(browser, browser.Get(_site.ServiceProvider.LoginRequestUrl(out string requestId)), "alice@example.com");

                Assert.Contains("webloginscreen_onRequest", browser.GetText("webloginscreen.js"));
                Assert.Equal("Two-factor authentication", (string)Action(browser, token, "GetResources")["response"]["strings"]["title"]);
                // For a user without 2FA, starting two-factor authentication answers Whitelisted
                // true, and no code is entered before auth_finalize.
                Assert.True((bool)Action(browser, token, "StartTwoFactorAuthentication")["response"]["Whitelisted"]);
                // auth_finalize returns the page holding the signed form aimed at the service
                // provider's consumer address.
                var response = _site.ServiceProvider.ReadResponse(Browser.ReadForm(browser.GetText(Path + "/auth_finalize")));

                Assert.Equal(Saml2StatusCodes.Success, response.Status);
                Assert.Equal(requestId, response.InResponseTo.Value);
                // The name id given upstream reaches the service provider both as its name
                // identifier and as the copied claim.
                Assert.Equal("alice@example.com", response.ClaimsIdentity.FindFirst(ClaimTypes.NameIdentifier).Value);
                Assert.Equal("alice@example.com", response.ClaimsIdentity.FindFirst(IdentityProviderSite.ClaimTypesCopied.To).Value);
                Assert.Contains("<b>Logged in as:</b> alice@example.com", browser.GetText(Path));
            }
        }

        /// <summary>
        /// A service provider whose metadata lists no logout service is still found: its sign-in
        /// goes on to the upstream identity provider.
        /// </summary>
        [Fact]
        public void ServiceProviderFromMetadataWithoutLogoutServiceSignsIn()
        {
            using (var browser = _site.CreateBrowser())
            {
                // Only the redirect to the upstream provider is checked here; the request is never
                // answered.
                var request = _site.Upstream.ReadAuthnRequest(browser.Get(_site.MetadataServiceProvider.LoginRequestUrl(out _)), out _);
                Assert.NotNull(request.Id);
            }
        }

        [Fact]
        public void UserWith2FaIsNotSignedInWithoutTheSecondFactor()
        {
            // The first sign-in registers the user in the configuration's realm, without 2FA.
            using (var browser = _site.CreateBrowser())
            {
                var token = SignInUpstream(browser, browser.Get(_site.ServiceProvider.LoginRequestUrl(out _)), "bob@example.com");
                Assert.True((bool)Action(browser, token, "StartTwoFactorAuthentication")["response"]["Whitelisted"]);
            }
            // The first sign-in stored the user in a realm whose id carries the e-mail's domain,
            // example.com, under the part before the at sign, bob.
            var realmKey = new UserRealm { Type = "auth", Id = "esaidpconnector_example.com" }.ExtractRealmKey();
            var userStorage = NinjectKernel.Get<IStorageProvider>().Get().userStorage;
            var user = userStorage.GetUser(realmKey, "bob").Value;
            // Changing the stored user's enabled credentials and saving them sends the next
            // sign-in of the same user through the second factor.
            user.EnabledCredentials = new EnabledCredentials(false, true, false, false, false);
            userStorage.SaveUser(user, false);

            using (var browser = _site.CreateBrowser())
            {
                var token = SignInUpstream(browser, browser.Get(_site.ServiceProvider.LoginRequestUrl(out _)), "bob@example.com");

                // The core is not activated: it refuses to start 2FA, and the OTP is not taken.
                var start = Action(browser, token, "StartTwoFactorAuthentication");
                // The OTP goes in as a name/value object, placed ahead of the appended token.
                var authenticate = Action(browser, token, "Authenticate", new JObject { ["name"] = "otp", ["value"] = "123456" });
                Assert.Equal("The subscription for this account was not activated.", (string)start["error"]);
                Assert.Null(authenticate["response"]);
                Assert.Contains("subscription", (string)authenticate["error"]);
                // Without a completed second factor, auth_finalize returns the expired-session
                // text instead of a signed form, and no session is left.
                Assert.Equal("Your session has expired", browser.GetText(Path + "/auth_finalize"));
                Assert.Contains("<b>Not logged in</b>", browser.GetText(Path));
            }
        }

        [Fact]
        public void IdentityProviderInitiatedSignInAndSignOut()
        {
            using (var browser = _site.CreateBrowser())
            {
                var status = browser.GetText(Path);
                Assert.Contains("<b>Not logged in</b>", status);
                // The status page offers a form for IdP-initiated sign-in whose action ends in a
                // hex id; the first such action is taken.
                var signInToServiceProvider = Regex.Match(status, "action=\"([^\"]*/Auth/IdpInitiatedLogin/[0-9a-f]+)\"").Groups[1].Value;

                // Posting that form with no fields sends the browser upstream, just as a service
                // provider's request would.
                var token = SignInUpstream(browser, browser.Post(signInToServiceProvider, new Dictionary<string, string>()), "carol@example.com");
                Assert.True((bool)Action(browser, token, "StartTwoFactorAuthentication")["response"]["Whitelisted"]);
                var response = _site.ServiceProvider.ReadResponse(Browser.ReadForm(browser.GetText(Path + "/auth_finalize")));
                Assert.Equal(Saml2StatusCodes.Success, response.Status);
                // Nothing requested this sign-in, so the response carries no InResponseTo.
                Assert.Null(response.InResponseTo);
                Assert.Equal("carol@example.com", response.ClaimsIdentity.FindFirst(ClaimTypes.NameIdentifier).Value);

                // The logout post returns a page whose form carries the proxy's logout request,
                // for the signed-in name id, to the upstream logout address.
                var logoutRequest = _site.Upstream.ReadLogoutRequest(Browser.ReadForm(Browser.Text(browser.Post(Path + "/Auth/IdpInitiatedLogout", new Dictionary<string, string>()))));
                Assert.Equal("carol@example.com", logoutRequest.NameId.Value);
                var answer = _site.Upstream.RespondLogout(logoutRequest, _site.SiteUrl + "/" + Path + "/Auth/LogoutResponse");
                // The proxy answers the upstream logout response with a page that posts to itself;
                // that second post ends in a 302 back to the status page.
                var selfPost = Browser.ReadForm(browser.Submit(answer));
                var back = browser.Post(selfPost.Action, selfPost.Fields);
                Assert.Equal(HttpStatusCode.Found, back.StatusCode);
                Assert.Equal(_site.SiteUrl + "/" + Path, back.Headers.Location.OriginalString);
                Assert.Contains("<b>Not logged in</b>", browser.GetText(Path));
            }
        }

        [Fact]
        public void SingleLogoutFromTheIdentityProviderSignsOut()
        {
            using (var browser = _site.CreateBrowser())
            {
                var token = SignInUpstream(browser, browser.Get(_site.ServiceProvider.LoginRequestUrl(out _)), "dave@example.com");
                // Its outcome isn't checked here; the status page below shows that the user is
                // signed in.
                Action(browser, token, "StartTwoFactorAuthentication");
                Assert.Contains("<b>Logged in as:</b> dave@example.com", browser.GetText(Path));

                // This time the upstream provider starts the logout, addressed to the proxy's
                // SingleLogout endpoint.
                var request = _site.Upstream.LogoutRequest("dave@example.com", _site.SiteUrl + "/" + Path + "/Auth/SingleLogout");
                // The request goes to the proxy, whose page reposts it to itself; that post
                // answers with a form back to the upstream logout address.
                var answer = Browser.ReadForm(browser.Submit(Browser.ReadForm(browser.Submit(request))));

                Assert.Equal(UpstreamIdentityProvider.SingleLogoutDestination, answer.Action);
                Assert.Equal(Saml2StatusCodes.Success, _site.Upstream.ReadLogoutResponse(answer).Status);
                Assert.Contains("<b>Not logged in</b>", browser.GetText(Path));
            }
        }
    }
}
