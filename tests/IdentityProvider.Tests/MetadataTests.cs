/*
 * Uses the shared site of the IdentityProviderSite collection and checks both metadata documents
 * against the site URL: the entity id, the login response and login endpoints, and that the
 * signing certificate in the metadata is the one served as text. It also checks the PEM download's
 * file name and body, and that the CER download holds the certificate's raw DER bytes.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ITfoxtec.Identity.Saml2.Schemas.Metadata;
using Xunit;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// The metadata toward both sides of the proxy, and the certificate downloads.
    /// </summary>
    [Collection(IdentityProviderSite.Collection)]
    public class MetadataTests
    {
        /// <summary>
        /// Relative paths go through the browser's base address; proxy below is the absolute form
        /// the metadata must hold.
        /// </summary>
        private const string Path = IdentityProviderSite.ConfigurationPath;
        private readonly IdentityProviderSite _site;

        public MetadataTests(IdentityProviderSite site)
        {
            _site = site;
        }

        [Fact]
        public void MetadataAndCertificatesAreServed()
        {
            using (var browser = _site.CreateBrowser())
            {
                string proxy = _site.SiteUrl + "/" + Path;
                // Toward the identity provider the proxy acts as a service provider; toward the
                // service providers it acts as the identity provider.
                var toIdentityProvider = new EntityDescriptor().ReadSPSsoDescriptor(browser.GetText(Path + "/metadata/ToIdentityProvider"));
                var toServiceProviders = new EntityDescriptor().ReadIdPSsoDescriptor(browser.GetText(Path + "/metadata/ToServiceProviders"));
                var pem = browser.GetText(Path + "/Certificate/ToServiceProviders/Signing/text");
                var certificate = new X509Certificate2(Encoding.UTF8.GetBytes(pem));

                Assert.Equal(proxy, toIdentityProvider.EntityId);
                Assert.Equal(proxy + "/Auth/LoginResponse", toIdentityProvider.SPSsoDescriptor.AssertionConsumerServices.Single().Location.OriginalString);
                Assert.Equal(proxy + "/Auth/Login", toServiceProviders.IdPSsoDescriptor.SingleSignOnServices.Single().Location.OriginalString);
                Assert.Equal(certificate.Thumbprint, toServiceProviders.IdPSsoDescriptor.SigningCertificates.Single().Thumbprint);

                var pemFile = browser.Get(Path + "/Certificate/ToServiceProviders/Signing/pem");
                // Trim removes any quotes the header puts around the file name.
                Assert.Equal("esaidentityprovider_ToServiceProviders_Signing.pem", pemFile.Content.Headers.ContentDisposition.FileName.Trim('"'));
                Assert.Equal(pem, Browser.Text(pemFile));
                var cerFile = browser.Get(Path + "/Certificate/ToServiceProviders/Signing/cer");
                Assert.Equal(certificate.RawData, cerFile.Content.ReadAsByteArrayAsync().Result);
            }
        }
    }
}
