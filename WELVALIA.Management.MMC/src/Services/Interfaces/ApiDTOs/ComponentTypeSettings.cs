using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Settings for components.
    /// </summary>
    [DataContract]
    public class ComponentTypeSettings
    {
        /// <summary>
        /// If global whitelisting (the same IP list for all component types) is enabled when logging in using components of this type.
        /// </summary>
        [DataMember, Description("If global whitelisting (the same IP list for all component types) is enabled when logging in using components of this type.")]
        public bool? WhitelistEnabled { get; set; }

        /// <summary>
        /// If whitelisting per component type (separate IP list for each component type) is enabled when logging in using components of this type.
        /// </summary>
        [DataMember, Description("If whitelisting per component type (separate IP list for each component type) is enabled when logging in using components of this type.")]
        public bool? PerComponentTypeWhitelistEnabled { get; set; }

        /// <summary>
        /// Placed after the attribute, the XML summary here may not reach the generated docs; the
        /// Description text is what API clients see. The contract itself does not check separators,
        /// address formats or ranges; the string is passed on as given.
        /// </summary>
        [DataMember, Description("List of whitelisted IP addresses for whitelisting per component type. Can be delimited by newline, ; or ,. Can be IPv4 or IPv6. Subnets (10.2.1.0/24) and ranges (10.1.1.20-10.1.1.90) can be used.")]
        /// <summary>
        /// List of whitelisted IP addresses for whitelisting per component type. Can be delimited by newline, ; or ,. Can be IPv4 or IPv6. Subnets (10.2.1.0/24) and ranges (10.1.1.20-10.1.1.90) can be used.
        /// </summary>
        public string PerComponentTypeWhitelistIpList { get; set; }

        /// <summary>
        /// Only meaningful for component types whose ComponentTypeInfo.HasLocalLoginSettings is
        /// true. For other types it may stay null.
        /// </summary>
        [DataMember, Description("Contains settings for local logins, if it is a local logins component type.")]
        /// <summary>
        /// Contains settings for local logins, if it is a local logins component type.
        /// </summary>
        public LocalLoginSettings LocalLoginSettings { get; set; }
    }
}
