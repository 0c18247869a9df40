/*
 * Plays the two SAML parties on either side of the proxy in tests. One is an upstream identity
 * provider that reads the proxy's redirect and signs answers; the other is a service provider that
 * builds login redirects and reads the proxy's signed responses. Both get their library
 * configuration from SamlConfig, which also turns a redirect URL or a posted form into the request
 * object the library's bindings unbind from. Each party's list of signature-validation
 * certificates starts empty and is filled from the other side's metadata. So TrustProxy must run
 * on the upstream provider, and the service provider must be built from the proxy's metadata,
 * before either reads a signed message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Web;
using ITfoxtec.Identity.Saml2;
using ITfoxtec.Identity.Saml2.Schemas;
using ITfoxtec.Identity.Saml2.Schemas.Metadata;
using Microsoft.IdentityModel.Tokens.Saml2;
using Xunit;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// The identity provider the proxy signs its users in with (the browser's side of its SAML
    /// exchanges: what the proxy sends it, and the signed forms it posts back).
    /// </summary>
    public class UpstreamIdentityProvider
    {
        public const string Issuer = "http://localhost/upstream-idp";
        public const string SingleSignOnDestination = "http://localhost/upstream-idp/sso";
        public const string SingleLogoutDestination = "http://localhost/upstream-idp/slo";

        /// <summary>
        /// Signs everything this party sends and validates everything it unbinds; its validation
        /// certificates stay empty until TrustProxy adds the proxy's.
        /// </summary>
        private readonly Saml2Configuration _config;

        public X509Certificate2 Certificate { get; }

        public UpstreamIdentityProvider(X509Certificate2 certificate)
        {
            Certificate = certificate;
            _config = SamlConfig.Create(Issuer, certificate);
        }

        /// <summary>
        /// Trusts the proxy's signing certificate from its metadata toward identity providers.
        /// </summary>
        public void TrustProxy(string metadata)
        {
            // Reads the service-provider role of the metadata, because toward this identity
            // provider the proxy acts as a service provider.
            var entity = new EntityDescriptor().ReadSPSsoDescriptor(metadata);
            _config.SignatureValidationCertificates.AddRange(entity.SPSsoDescriptor.SigningCertificates);
        }

        public Saml2AuthnRequest ReadAuthnRequest(HttpResponseMessage redirect, out string relayState)
        {
            // The proxy must answer with a 302 redirect; on any other status the response body
            // becomes the assertion's failure message.
            Assert.True(redirect.StatusCode == HttpStatusCode.Found, redirect.Content.ReadAsStringAsync().Result);
            Assert.StartsWith(SingleSignOnDestination + "?", redirect.Headers.Location.OriginalString);
            var request = new Saml2AuthnRequest(_config);
            var binding = new Saml2RedirectBinding();
            // Unbinding checks the redirect against the configuration's validation certificates,
            // so TrustProxy must have run first; the relay state read here is handed back
            // unchanged in Respond.
            binding.Unbind(SamlConfig.GetRequest(redirect.Headers.Location), request);
            relayState = binding.RelayState;
            return request;
        }

        /// <summary>
        /// The signed answer for the user, as the form the browser posts to the proxy.
        /// </summary>
        public Browser.Form Respond(Saml2AuthnRequest request, string relayState, string nameId, string acs)
        {
            var response = new Saml2AuthnResponse(_config)
            {
                InResponseTo = request.Id,
                Status = Saml2StatusCodes.Success,
                Destination = new Uri(acs),
                NameId = new Saml2NameIdentifier(nameId),
                ClaimsIdentity = new ClaimsIdentity(new[] { new Claim(IdentityProviderSite.ClaimTypesCopied.From, nameId) }),
            };
            // The token's audience is the request's issuer, which is the proxy; the claim under
            // ClaimTypesCopied.From lets the tests check that the proxy carries the name id over
            // as ClaimTypesCopied.To.
            response.CreateSecurityToken(request.Issuer, subjectConfirmationLifetime: 5, issuedTokenLifetime: 60);
            return Browser.ReadForm(new Saml2PostBinding { RelayState = relayState }.Bind(response).PostContent);
        }

        public Saml2LogoutRequest ReadLogoutRequest(Browser.Form form)
        {
            Assert.Equal(SingleLogoutDestination, form.Action);
            var request = new Saml2LogoutRequest(_config);
            // The form must target the logout address before its fields are unbound and their
            // signature checked.
            new Saml2PostBinding().Unbind(SamlConfig.PostRequest(form), request);
            return request;
        }

        public Browser.Form RespondLogout(Saml2LogoutRequest request, string destination)
        {
            var response = new Saml2LogoutResponse(_config) { InResponseTo = request.Id, Status = Saml2StatusCodes.Success, Destination = new Uri(destination) };
            return Browser.ReadForm(new Saml2PostBinding().Bind(response).PostContent);
        }

        public Browser.Form LogoutRequest(string nameId, string destination)
        {
            var request = new Saml2LogoutRequest(_config) { NameId = new Saml2NameIdentifier(nameId), Destination = new Uri(destination) };
            return Browser.ReadForm(new Saml2PostBinding().Bind(request).PostContent);
        }

        public Saml2LogoutResponse ReadLogoutResponse(Browser.Form form)
        {
            var response = new Saml2LogoutResponse(_config);
            // Unlike ReadLogoutRequest, this checks no form action; callers assert it themselves.
            new Saml2PostBinding().Unbind(SamlConfig.PostRequest(form), response);
            return response;
        }
    }

    /// <summary>
    /// A service provider that signs its users in through the proxy.
    /// </summary>
    public class TestServiceProvider
    {
        public const string Issuer = "http://localhost/test-sp";
        public const string AssertionConsumerService = "http://localhost/test-sp/acs";
        public const string SingleLogoutService = "http://localhost/test-sp/slo";

        private readonly Saml2Configuration _config;

        /// <summary>
        /// Takes the proxy's address and signing certificate from its metadata toward service providers.
        /// </summary>
        public TestServiceProvider(string metadata, string issuer = Issuer)
        {
            // Without a signing certificate, this party's login requests go out unsigned, and its
            // issuer becomes its only allowed audience, so the proxy's responses must be addressed
            // to it.
            _config = SamlConfig.Create(issuer, null);
            var entity = new EntityDescriptor().ReadIdPSsoDescriptor(metadata);
            // Only the first single sign-on service listed in the metadata is used as the redirect
            // target.
            _config.SingleSignOnDestination = entity.IdPSsoDescriptor.SingleSignOnServices.First().Location;
            _config.SignatureValidationCertificates.AddRange(entity.IdPSsoDescriptor.SigningCertificates);
        }

        public string LoginRequestUrl(out string requestId)
        {
            var request = new Saml2AuthnRequest(_config) { AssertionConsumerServiceUrl = new Uri(AssertionConsumerService) };
            // The generated id is handed out so a test can match it against the response's
            // InResponseTo.
            requestId = request.Id.Value;
            return new Saml2RedirectBinding().Bind(request).RedirectLocation.OriginalString;
        }

        public Saml2AuthnResponse ReadResponse(Browser.Form form)
        {
            Assert.Equal(AssertionConsumerService, form.Action);
            var response = new Saml2AuthnResponse(_config);
            var binding = new Saml2PostBinding();
            // The same form is read twice, each time from a newly built request: first with
            // ReadSamlResponse, then with Unbind, which checks the signature against the
            // certificates taken from the proxy's metadata.
            binding.ReadSamlResponse(SamlConfig.PostRequest(form), response);
            binding.Unbind(SamlConfig.PostRequest(form), response);
            return response;
        }
    }

    internal static class SamlConfig
    {
        public static Saml2Configuration Create(string issuer, X509Certificate2 signingCertificate)
        {
            var config = new Saml2Configuration
            {
                Issuer = issuer,
                SigningCertificate = signingCertificate,
                CertificateValidationMode = X509CertificateValidationMode.None,
                RevocationMode = X509RevocationMode.NoCheck,
            };
            // The issuer is added as the only allowed audience, so a party accepts only tokens
            // addressed to itself.
            config.AllowedAudienceUris.Add(issuer);
            return config;
        }

        public static ITfoxtec.Identity.Saml2.Http.HttpRequest GetRequest(Uri url)
        {
            // Both the raw query string, as Uri.Query returns it with its leading question mark,
            // and its decoded parameters are handed to the binding.
            return new ITfoxtec.Identity.Saml2.Http.HttpRequest { Method = "GET", QueryString = url.Query, Query = HttpUtility.ParseQueryString(url.Query) };
        }

        public static ITfoxtec.Identity.Saml2.Http.HttpRequest PostRequest(Browser.Form form)
        {
            // Copies the form's fields into the collection a POST request carries; a repeated key
            // becomes several values under that key.
            var fields = new NameValueCollection();
            foreach (var field in form.Fields)
                fields.Add(field.Key, field.Value);
            return new ITfoxtec.Identity.Saml2.Http.HttpRequest { Method = "POST", Form = fields };
        }
    }
}
