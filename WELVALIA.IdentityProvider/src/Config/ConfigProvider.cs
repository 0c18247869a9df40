/*
 * Builds the ITfoxtec SAML settings used on both sides of this identity provider from
 * configuration returned by an injected getter. On the side facing the original identity provider,
 * the remote endpoints and certificates come from fetched metadata or from manual fields. Each
 * service provider becomes a RelyingParty, and one that fails to build is logged and left out. The
 * static settings on both sides are the issuer (site URL plus configuration path), the local
 * endpoints, RSA-SHA256, and signing and decryption certificates whose thumbprints are read from
 * app settings. The ForOurMetadata variants fill only these static settings and fetch nothing
 * remote.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ITfoxtec.Identity.Saml2;
using System.Xml;
using NLog;
using System.IO;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;

namespace WELVALIA.IdentityProvider.Config
{
    public class ConfigProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This is static, so the metadata cache and its in-flight tracking are shared by all
        /// ConfigProvider instances; the protection setting is read once, when the type is
        /// initialized.
        /// </summary>
        private static IMetadataFetcher metadataFetcher = new CachingMetadataFetcher(new MetadataFetcher(), WELVALIA.Utilities.Config.Helper.GetBooleanSetting("AlrilixIdentityProvider_MetadataCacheProtectionEnabled", true, false));
        /// <summary>
        /// This is per instance, so each ConfigProvider keeps its own certificate cache.
        /// </summary>
        private CertificatesLoaderWithCache certificatesLoader = new CertificatesLoaderWithCache();

        /// <summary>
        /// Takes the configuration path and the forOurMetadata flag, and returns the configuration
        /// together with the site URL.
        /// </summary>
        private Func<string, bool, IdentityProviderConfigurationWithCommonSettings> configurationGetter;
        
        internal ConfigProvider(Func<string, bool, IdentityProviderConfigurationWithCommonSettings> configurationGetter)
        {
            this.configurationGetter = configurationGetter;
        }

        public ProxyConfiguration GetConfig(string configurationPath, bool forOurMetadata)
        {
            var result = new ProxyConfiguration();

            var configFromCore = configurationGetter(configurationPath, forOurMetadata);

            result.SiteUrl = configFromCore.SiteUrl;
            result.Configuration = configFromCore.Configuration;

            return result;
        }

        public Saml2Configuration GetConfig_ToIdentityProvider_ForOurMetadata(string configurationPath)
        {
            var configFromCore = configurationGetter(configurationPath, true);

            var result = new Saml2Configuration();
            FillStaticConfig_ToIdentityProvider(result, configFromCore);
            return result;
        }

        /// <summary>
        /// ConfigurationType 0 reads endpoints and signing certificates from metadata, 1 reads them
        /// from manual fields, and anything else throws. In manual mode the logout destination may
        /// be null, but the SSO destination and the certificate are required. The static settings
        /// are filled after the remote values, and then the signing, validation and revocation
        /// flags are set from configuration.
        /// </summary>
        public Saml2Configuration GetConfig_ToIdentityProvider(string configurationPath)
        {
            var configFromCore = configurationGetter(configurationPath, false);

            var result = new Saml2Configuration();
            if (configFromCore.Configuration.OriginalIdentityProvider.ConfigurationType == 0) //Metadata
            {
                var metadataXml = metadataFetcher.Fetch(configFromCore.Configuration.OriginalIdentityProvider.MetadataUrl);
                FillIdentityProviderInfoFromMetadata(result, metadataXml);
            }
            else if (configFromCore.Configuration.OriginalIdentityProvider.ConfigurationType == 1) //Manual
            {
                result.SingleSignOnDestination = new Uri(configFromCore.Configuration.OriginalIdentityProvider.SingleSignOnDestination);
                result.SingleLogoutDestination = configFromCore.Configuration.OriginalIdentityProvider.SingleLogoutDestination == null ? null : new Uri(configFromCore.Configuration.OriginalIdentityProvider.SingleLogoutDestination);
                result.SignatureValidationCertificates.Add(new X509Certificate2(Encoding.UTF8.GetBytes(configFromCore.Configuration.OriginalIdentityProvider.SignatureValidationCertificate)));
            }
            else
            {
                throw new Exception("Invalid configuration type");
            }
            FillStaticConfig_ToIdentityProvider(result, configFromCore);
            result.SignAuthnRequest = configFromCore.Configuration.OriginalIdentityProvider.SignRequests;
            result.CertificateValidationMode = configFromCore.Configuration.OriginalIdentityProvider.ValidateCertificate ? X509CertificateValidationMode.PeerOrChainTrust : X509CertificateValidationMode.None;
            result.RevocationMode = configFromCore.Configuration.OriginalIdentityProvider.CheckCertificateRevocation ? X509RevocationMode.Online : X509RevocationMode.NoCheck;

            return result;
        }

        private void FillStaticConfig_ToIdentityProvider(Saml2Configuration config, IdentityProviderConfigurationWithCommonSettings configFromCore)
        {
            // SiteUrl S and Path P give the issuer "S/P"; nothing is trimmed, so a trailing slash
            // on S gives a double slash.
            config.Issuer = configFromCore.SiteUrl + "/" + configFromCore.Configuration.Path;
            config.SignatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            config.SigningCertificate = LoadCertificate("AlrilixIdentityProvider_ToIdentityProvider_SigningCertificateHash");
            config.DecryptionCertificate = LoadCertificate("AlrilixIdentityProvider_ToIdentityProvider_DecryptionCertificateHash");
            // Only messages addressed to this issuer are accepted as the audience.
            config.AllowedAudienceUris.Add(config.Issuer);
        }

        public Saml2Configuration GetConfig_ToServiceProviders_ForOurMetadata(string configurationPath)
        {
            var configFromCore = configurationGetter(configurationPath, true);

            var result = new Saml2Configuration();
            FillStaticConfig_ToServiceProviders(result, configFromCore);
            return result;
        }

        /// <summary>
        /// Matches the Issuer text case-insensitively. The full list is rebuilt on each call, which
        /// fetches metadata for every provider, and a provider whose setup failed is reported as
        /// not found. SingleOrDefault throws if two providers have the same issuer.
        /// </summary>
        public RelyingParty GetConfig_ToServiceProvider(string configurationPath, string issuer)
        {
            Logger.Trace("Getting service provider: {0}", issuer);

            var result = GetConfig_ToServiceProviders(configurationPath).Where(rp => rp.Issuer.OriginalString.Equals(issuer, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
            if (result != null)
            {
                return result;
            }

            Logger.Error("Unable to find service provider for Issuer: {0}", issuer);
            throw new Exception("Relying party not found");
        }

        public List<RelyingParty> GetConfig_ToServiceProviders(string configurationPath)
        {
            var configFromCore = configurationGetter(configurationPath, false);

            var result = new List<RelyingParty>();

            // Each provider is built inside its own try block, so the returned list can be shorter
            // than the configured one.
            foreach (var serviceProvider in configFromCore.Configuration.ServiceProviders)
            {
                try
                {
                    var x = new RelyingParty
                    {
                        Configuration = new Saml2Configuration()
                    };

                    if (serviceProvider.ConfigurationType == 0) //Metadata
                    {
                        var metadataXml = metadataFetcher.Fetch(serviceProvider.MetadataUrl);
                        FillServiceProviderInfoFromMetadata(x, metadataXml);
                    }
                    else if (serviceProvider.ConfigurationType == 1) //Manual
                    {
                        x.Issuer = new Uri(serviceProvider.Issuer);
                        x.SingleSignOnDestination = new Uri(serviceProvider.SingleSignOnDestination);
                        x.SingleLogoutResponseDestination = serviceProvider.SingleLogoutResponseDestination == null ? null : new Uri(serviceProvider.SingleLogoutResponseDestination);
                        if (serviceProvider.SignatureValidationCertificate != null)
                        {
                            x.Configuration.SignatureValidationCertificates.Add(new X509Certificate2(Encoding.UTF8.GetBytes(serviceProvider.SignatureValidationCertificate)));
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid configuration type");
                    }

                    // The request-signature check is stored in SignAuthnRequest. It needs at least
                    // one validation certificate, taken from metadata or from the manual field;
                    // otherwise the provider is skipped.
                    if (serviceProvider.CheckRequestsSignature)
                    {
                        x.Configuration.SignAuthnRequest = true;

                        if (x.Configuration.SignatureValidationCertificates == null || x.Configuration.SignatureValidationCertificates.Count == 0)
                        {
                            throw new Exception("CheckRequestsSignature is set, but no signature validation certificates are present");
                        }
                    }
                    else
                    {
                        x.Configuration.SignAuthnRequest = false;
                    }

                    // The static settings describe this side's own issuer and endpoints on
                    // x.Configuration, while the remote endpoints were set on x itself above.
                    FillStaticConfig_ToServiceProviders(x.Configuration, configFromCore);
                    x.Configuration.CertificateValidationMode = serviceProvider.ValidateCertificate ? X509CertificateValidationMode.PeerOrChainTrust : X509CertificateValidationMode.None;
                    x.Configuration.RevocationMode = serviceProvider.CheckCertificateRevocation ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
                    x.ClaimsTranslationRules = serviceProvider.ClaimsTranslationRules;
                    x.DisplayName = serviceProvider.DisplayName;

                    result.Add(x);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Service Provider configuration failed.");
                }
            }

            return result;
        }

        /// <summary>
        /// The endpoints are "S/P/Auth/Login" and "S/P/Auth/Logout"; new Uri throws if SiteUrl does
        /// not form an absolute URI.
        /// </summary>
        private void FillStaticConfig_ToServiceProviders(Saml2Configuration config, IdentityProviderConfigurationWithCommonSettings configFromCore)
        {
            config.Issuer = configFromCore.SiteUrl + "/" + configFromCore.Configuration.Path;
            config.SingleSignOnDestination = new Uri(configFromCore.SiteUrl + "/" + configFromCore.Configuration.Path + "/Auth/Login");
            config.SingleLogoutDestination = new Uri(configFromCore.SiteUrl + "/" + configFromCore.Configuration.Path + "/Auth/Logout");
            config.SignatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            config.SigningCertificate = LoadCertificate("AlrilixIdentityProvider_ToServiceProviders_SigningCertificateHash");
            config.DecryptionCertificate = LoadCertificate("AlrilixIdentityProvider_ToServiceProviders_DecryptionCertificateHash");
            config.AllowedAudienceUris.Add(config.Issuer);
        }

        /// <summary>
        /// SSO is required here, logout is optional, and every signing certificate in the metadata
        /// is added.
        /// </summary>
        private static void FillIdentityProviderInfoFromMetadata(Saml2Configuration toFill, string metadataXml)
        {
            var x = new ITfoxtec.Identity.Saml2.Schemas.Metadata.EntityDescriptor();
            x.ReadIdPSsoDescriptor(metadataXml);
            if (x.IdPSsoDescriptor == null)
            {
                throw new Exception("IdPSsoDescriptor not loaded from metadata.");
            }

            toFill.SingleSignOnDestination = ChooseService(x.IdPSsoDescriptor.SingleSignOnServices).Location;
            toFill.SingleLogoutDestination = ChooseService(x.IdPSsoDescriptor.SingleLogoutServices)?.Location;
            toFill.SignatureValidationCertificates.AddRange(x.IdPSsoDescriptor.SigningCertificates);
        }

        /// <summary>
        /// Prefers the HTTP-Redirect binding, compared after lowercasing; otherwise it takes the
        /// first service, or null for an empty list.
        /// </summary>
        private static T ChooseService<T>(IEnumerable<T> services) where T : ITfoxtec.Identity.Saml2.Schemas.Metadata.EndpointType
        {
            foreach (var service in services)
            {
                if (service.Binding.OriginalString.ToLowerInvariant() == "urn:oasis:names:tc:saml:2.0:bindings:http-redirect")
                {
                    return service;
                }
            }

            return services.FirstOrDefault();
        }

        /// <summary>
        /// Parses with DTDs prohibited and no resolver, then checks that the root is in the SAML
        /// metadata namespace and has an SPSSODescriptor child. AssertionConsumerService elements
        /// are renamed to SingleSignOnService before ReadSP, so they are read as
        /// SingleSignOnServices.
        /// </summary>
        private static void FillServiceProviderInfoFromMetadata(RelyingParty toFill, string metadataXml)
        {
            var xmlDoc = new XmlDocument() { XmlResolver = null, PreserveWhitespace = true };
            using (var sr = new StringReader(metadataXml))
            using (var xtr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                xmlDoc.Load(xtr);
            }

            if (xmlDoc.DocumentElement.NamespaceURI != new Uri("urn:oasis:names:tc:SAML:2.0:metadata").OriginalString)
            {
                throw new Saml2RequestException("Not Metadata.");
            }

            var entityId = xmlDoc.DocumentElement.Attributes["entityID"].Value;

            var spSsoDescriptorElement = xmlDoc.DocumentElement["SPSSODescriptor", new Uri("urn:oasis:names:tc:SAML:2.0:metadata").OriginalString];
            if (spSsoDescriptorElement == null)
            {
                throw new Exception("Not SP metadata");
            }

            // Elements are collected first because renaming appends to and removes from this same
            // parent, which would disturb the live ChildNodes enumeration.
            var spSsoDescriptorToRename = new List<XmlElement>();
            foreach (var childNode in spSsoDescriptorElement.ChildNodes)
            {
                if (childNode is XmlElement && ((XmlElement)childNode).LocalName == "AssertionConsumerService")
                {
                    spSsoDescriptorToRename.Add((XmlElement)childNode);
                }
            }
            foreach (var e in spSsoDescriptorToRename)
            {
                RenameXMLElement(xmlDoc, e, "SingleSignOnService");
            }

            var spSsoDescriptor = new OurSPSsoDescriptor();
            spSsoDescriptor.ReadSP(spSsoDescriptorElement);

            toFill.Issuer = new Uri(xmlDoc.DocumentElement.Attributes["entityID"].Value);
            // First() throws when there is no consumer service. The exception is caught
            // in GetConfig_ToServiceProviders, and this provider is skipped. Logout is optional.
            toFill.SingleSignOnDestination = spSsoDescriptor.SingleSignOnServices.First().Location;
            toFill.SingleLogoutResponseDestination = spSsoDescriptor.SingleLogoutServices.FirstOrDefault()?.Location;

            // Only the first signing certificate is used, unlike the identity-provider side, which
            // adds them all.
            var firstCert = spSsoDescriptor.SigningCertificates.FirstOrDefault();
            if (firstCert != null)
            {
                toFill.Configuration.SignatureValidationCertificates.Add(firstCert);
            }
        }

        /// <summary>
        /// The new element keeps the prefix, namespace, deep-copied children and attributes, but it
        /// is appended as the parent's last child. Renamed elements therefore move to the end and
        /// keep their relative order.
        /// </summary>
        public static void RenameXMLElement(XmlDocument doc, XmlElement oldElement, string newName)
        {
            var newElement = doc.CreateElement(oldElement.Prefix, newName, oldElement.NamespaceURI);
            foreach (XmlNode childNode in oldElement.ChildNodes)
            {
                newElement.AppendChild(childNode.CloneNode(true));
            }
            foreach (XmlAttribute attribute in oldElement.Attributes)
            {
                newElement.Attributes.Append((XmlAttribute)attribute.CloneNode(true));
            }
            var parent = oldElement.ParentNode;
            parent.AppendChild(newElement);
            parent.RemoveChild(oldElement);
        }

        /// <summary>
        /// A missing app setting throws; otherwise the thumbprint is resolved through this
        /// instance's certificate cache, which throws if no certificate with a private key is
        /// found.
        /// </summary>
        public X509Certificate2 LoadCertificate(string webConfigKey)
        {
            Logger.Trace("Loading certificate: {0}", webConfigKey);

            var certHash = ConfigurationManager.AppSettings[webConfigKey];
            if (certHash == null)
            {
                Logger.Error("Missing configuration in Web.config: {0}", webConfigKey);
                throw new Exception("Missing configuration in Web.config: " + webConfigKey);
            }

            return certificatesLoader.LoadCertificateWithCaching(certHash);
        }
    }
}
