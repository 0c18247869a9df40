using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Identity Provider configuration.
    /// </summary>
    [DataContract]
    public class IdentityProviderConfiguration
    {
        /// <summary>
        /// Unique Identity Provider configuration ID.
        /// </summary>
        [DataMember, Description("Unique Identity Provider configuration ID.")]
        public string Id { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        [DataMember, Description("Display name.")]
        public string Name { get; set; }

        /// <summary>
        /// URL path (after SiteUrl) where the ALRILIX Identity Provider web will be available at the Identity Provider server.
        /// </summary>
        [DataMember, Description("URL path (after SiteUrl) where the ALRILIX Identity Provider web will be available at the Identity Provider server.")]
        public string Path { get; set; }

        /// <summary>
        /// If the 2FA protection is enabled.
        /// </summary>
        [DataMember, Description("If the 2FA protection is enabled.")]
        public bool Enabled { get; set; }

        /// <summary>
        /// If users without 2FA should be able to log in.
        /// </summary>
        [DataMember, Description("If users without 2FA should be able to log in.")]
        public bool AllowNon2FaUsers { get; set; }

        /// <summary>
        /// Configuration of original Identity Provider which will be contacted by ALRILIX Identity Provider to obtain user identity.
        /// </summary>
        [DataMember, Description("Configuration of original Identity Provider which will be contacted by ALRILIX Identity Provider to obtain user identity.")]
        public IdentityProviderConfiguration_IdentityProvider OriginalIdentityProvider { get; set; }

        /// <summary>
        /// Configuration of Service Providers which will be allowed to use ALRILIX Identity Provider.
        /// </summary>
        [DataMember, Description("Configuration of Service Providers which will be allowed to use ALRILIX Identity Provider.")]
        public List<IdentityProviderConfiguration_ServiceProvider> ServiceProviders { get; set; }

        /// <summary>
        /// How user realm is obtained. Possible values: 0 - auto-generated from SAML identity (default, backward-compatible), 1 - always send the pre-defined realm.
        /// </summary>
        [DataMember, Description("How user realm is obtained. Possible values: 0 - auto-generated from SAML identity (default, backward-compatible), 1 - always send the pre-defined realm.")]
        public IdentityProviderRealmMode RealmMode { get; set; }

        /// <summary>
        /// Realm ID (if RealmMode is 1).
        /// </summary>
        [DataMember, Description("Realm ID (if RealmMode is 1).")]
        public string Realm { get; set; }

        /// <summary>
        /// Realm display name (if RealmMode is 1).
        /// </summary>
        [DataMember, Description("Realm display name (if RealmMode is 1).")]
        public string RealmName { get; set; }
    }

    /// <summary>
    /// Identity Provider configuration - integration with an external Identity Provider.
    /// </summary>
    [DataContract]
    public class IdentityProviderConfiguration_IdentityProvider
    {
        /// <summary>
        /// 0 - from metadata, 1 - manual.
        /// </summary>
        [DataMember, Description("0 - from metadata, 1 - manual.")]
        public int ConfigurationType { get; set; }

        /// <summary>
        /// URL where to download Identity Provider metadata from.
        /// </summary>
        [DataMember, Description("URL where to download Identity Provider metadata from.")]
        public string MetadataUrl { get; set; }

        /// <summary>
        /// URL to be contacted when logging in.
        /// </summary>
        [DataMember, Description("URL to be contacted when logging in.")]
        public string SingleSignOnDestination { get; set; }

        /// <summary>
        /// URL to be contacted when logging out.
        /// </summary>
        [DataMember, Description("URL to be contacted when logging out.")]
        public string SingleLogoutDestination { get; set; }

        /// <summary>
        /// Signing certificate of the Identity Provider.
        /// </summary>
        [DataMember, Description("Signing certificate of the Identity Provider.")]
        public string SignatureValidationCertificate { get; set; }

        /// <summary>
        /// Whether to sign requests to the Identity Provider.
        /// </summary>
        [DataMember, Description("Whether to sign requests to the Identity Provider.")]
        public bool SignRequests { get; set; }

        /// <summary>
        /// Whether to validate Identity Provider certificate.
        /// </summary>
        [DataMember, Description("Whether to validate Identity Provider certificate.")]
        public bool ValidateCertificate { get; set; }

        /// <summary>
        /// Whether to check Identity Provider certificate revocation.
        /// </summary>
        [DataMember, Description("Whether to check Identity Provider certificate revocation.")]
        public bool CheckCertificateRevocation { get; set; }
    }

    /// <summary>
    /// A Service Provider of Identity Provider configuration - integration with an external Service Provider.
    /// </summary>
    [DataContract]
    public class IdentityProviderConfiguration_ServiceProvider
    {
        /// <summary>
        /// Name visible to the users.
        /// </summary>
        [DataMember, Description("Name visible to the users.")]
        public string DisplayName { get; set; }

        /// <summary>
        /// 0 - from metadata, 1 - manual.
        /// </summary>
        [DataMember, Description("0 - from metadata, 1 - manual.")]
        public int ConfigurationType { get; set; }

        /// <summary>
        /// URL where to download Service Provider metadata from.
        /// </summary>
        [DataMember, Description("URL where to download Service Provider metadata from.")]
        public string MetadataUrl { get; set; }

        /// <summary>
        /// Issuer (entity ID).
        /// </summary>
        [DataMember, Description("Issuer (entity ID).")]
        public string Issuer { get; set; }

        /// <summary>
        /// URL to be contacted when sending login response.
        /// </summary>
        [DataMember, Description("URL to be contacted when sending login response.")]
        public string SingleSignOnDestination { get; set; }

        /// <summary>
        /// URL to be contacted when sending logout response.
        /// </summary>
        [DataMember, Description("URL to be contacted when sending logout response.")]
        public string SingleLogoutResponseDestination { get; set; }

        /// <summary>
        /// Signing certificate of the Service Provider.
        /// </summary>
        [DataMember, Description("Signing certificate of the Service Provider.")]
        public string SignatureValidationCertificate { get; set; }

        /// <summary>
        /// Rules to use to translate claims from original Identity Provider before sending them to this Service Provider.
        /// </summary>
        [DataMember, Description("Rules to use to translate claims from original Identity Provider before sending them to this Service Provider.")]
        public List<IdentityProviderConfiguration_ClaimsTranslationRule> ClaimsTranslationRules { get; set; }

        /// <summary>
        /// Whether to check the signature of requests received from the Service Provider.
        /// </summary>
        [DataMember, Description("Whether to check the signature of requests received from the Service Provider.")]
        public bool CheckRequestsSignature { get; set; }

        /// <summary>
        /// Whether to validate Service Provider certificate.
        /// </summary>
        [DataMember, Description("Whether to validate Service Provider certificate.")]
        public bool ValidateCertificate { get; set; }

        /// <summary>
        /// Whether to check Service Provider certificate revocation.
        /// </summary>
        [DataMember, Description("Whether to check Service Provider certificate revocation.")]
        public bool CheckCertificateRevocation { get; set; }
    }

    /// <summary>
    /// A translation rule of Identity Provider configuration - translation of identity information before sending it from the original Identity Provider to the Service Provider.
    /// </summary>
    [DataContract]
    public class IdentityProviderConfiguration_ClaimsTranslationRule
    {
        /// <summary>
        /// 0 - add (needs 2 params: Type and Constant Value), 1 - remove (needs 1 param: Type), 2 - copy (needs 2 params: From Type and To Type).
        /// </summary>
        [DataMember, Description("0 - add (needs 2 params: Type and Constant Value), 1 - remove (needs 1 param: Type), 2 - copy (needs 2 params: From Type and To Type).")]
        public int RuleType { get; set; }

        /// <summary>
        /// Parameters - the count must correspond to the count needed by RuleType.
        /// </summary>
        [DataMember, Description("Parameters - the count must correspond to the count needed by RuleType.")]
        public List<string> RuleParams { get; set; }
    }
}
