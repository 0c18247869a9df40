using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using ITfoxtec.Identity.Saml2.Schemas;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// The sign-ins as a browser goes through them: the service provider's request, the upstream
    /// identity provider's answer, the 2FA screen, and the signed answer to the service provider.
    /// </summary>
    public class SignInTests : IClassFixture<IdentityProviderSite>
    {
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
            var request = _site.Upstream.ReadAuthnRequest(toUpstream, out string relayState);
            var answer = _site.Upstream.Respond(request, relayState, nameId, _site.SiteUrl + "/" + Path + "/Auth/LoginResponse");
            // The post from the other site is posted again from the proxy's own page.
            var screen = browser.Submit(Browser.ReadForm(browser.Submit(answer)));
            return Regex.Match(screen, "var webLoginScreenActionsToken = '([^']+)'").Groups[1].Value;
        }

        /// <summary>
        /// One action of the 2FA screen, as the page's script posts it.
        /// </summary>
        private static JObject Action(Browser browser, string token, string method, params object[] parameters)
        {
            var body = new JObject
            {
                ["method"] = method,
                ["parameters"] = new JArray(parameters) { new JObject { ["name"] = "alrilix_web_login_screen_actions_token", ["value"] = token } },
            };
            return JObject.Parse(browser.PostJson(Path + "/webloginscreen_handler", body.ToString()));
        }

        [Fact]
        public void ServiceProviderSignInOfUserWithout2FaEndsInSignedResponse()
        {
            using (var browser = _site.CreateBrowser())
            {
                var token = SignInUpstream(browser, browser.Get(_site.ServiceProvider.LoginRequestUrl(out string requestId)), "alice@example.com");

                Assert.Equal("Two-factor authentication", (string)Action(browser, token, "GetResources")["response"]["strings"]["title"]);
                Assert.True((bool)Action(browser, token, "StartTwoFactorAuthentication")["response"]["Whitelisted"]);
                var response = _site.ServiceProvider.ReadResponse(Browser.ReadForm(browser.GetText(Path + "/auth_finalize")));

                Assert.Equal(Saml2StatusCodes.Success, response.Status);
                Assert.Equal(requestId, response.InResponseTo.Value);
                Assert.Equal("alice@example.com", response.ClaimsIdentity.FindFirst(ClaimTypes.NameIdentifier).Value);
                Assert.Equal("alice@example.com", response.ClaimsIdentity.FindFirst(IdentityProviderSite.ClaimTypesCopied.To).Value);
                Assert.Contains("<b>Logged in as:</b> alice@example.com", browser.GetText(Path));
            }
        }
    }
}
