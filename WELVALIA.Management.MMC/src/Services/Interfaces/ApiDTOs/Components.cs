/*
 * Data contracts for components that register with the Authentication Server. Components are
 * identified by Key, and the _KeyOnly types carry just that key. ComponentWithSettings pairs such
 * a key with a ComponentSettings. ComponentRegistration bundles settings with the type-specific
 * RADIUS, identity-provider and IIS parts, plus a Version used for later change checks.
 * ComponentState reports a component's version string and compatibility value.
 */
using WELVALIA.Services.Interfaces.DTOs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SwaggerWcf.Attributes;
using Swagger = SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public class ComponentInfo_KeyOnly
    {
        [DataMember]
        [Description("Unique identifier.")]
        public string Key { get; set; }
    }

    [DataContract]
    public class ComponentInfo
    {
        [DataMember]
        [Description("Unique identifier.")]
        public string Key { get; set; }
        [DataMember]
        [Description("Display name.")]
        public string Name { get; set; }
    }

    [DataContract]
    public class ComponentTypeInfo_KeyOnly
    {
        [DataMember]
        [Description("Unique identifier.")]
        public string Key { get; set; }
    }

    [DataContract]
    public class ComponentWithSettings
    {
        /// <summary>
        /// Uses the key-only info, so no display name travels with this pairing.
        /// </summary>
        [DataMember]
        [Description("Information about the component instance.")]
        public ComponentInfo_KeyOnly Info { get; set; }
        [DataMember]
        [Description("Settings for the component instance.")]
        public ComponentSettings Settings { get; set; }
    }

    [DataContract]
    public class ComponentRegistration
    {
        [DataMember]
        [Description("Settings for this component instance.")]
        public ComponentSettings Settings { get; set; }
        [DataMember]
        [Description("Applicable only for RADIUS components.")]
        public List<RadiusClientSettings> RadiusClients { get; set; }
        [DataMember]
        [Description("Applicable only for Identity Provider Connector components.")]
        public List<IdentityProviderConfiguration> IdentityProviderConfigurations { get; set; }
        [DataMember]
        [Description("Applicable only for components from ALRILIX IISFilter.")]
        public IisAdditionalSettings IisSettings { get; set; }

        /// <summary>
        /// Null means no earlier version is known. Per its description, the value returned here is
        /// passed to the next RegisterComponent call so that settings are downloaded only if they
        /// changed on the server.
        /// </summary>
        [DataMember]
        [Description("Provide this to next possible RegisterComponent call to download settings only if they were changed on the Authentication Server in the meanwhile.")]
        public long? Version { get; set; }
    }

    [DataContract]
    public class ComponentSettings
    {
        /// <summary>
        /// Every member here is nullable or a string, so an unset value stays distinct from false
        /// or from an empty value.
        /// </summary>
        [DataMember]
        [Description("If the component is enabled. Can be used e.g. to not load/integrate the component if it is disabled.")]
        public bool? Enabled { get; set; }
        [DataMember]
        [Description("If users without 2FA should be able to log in.")]
        public bool? AllowNon2FaUsers { get; set; }
        [DataMember]
        [Description("URL where this component is available e.g. for accessing by users from the browser.")]
        public string SiteUrl { get; set; }
        [DataMember]
        [Description("Origin for FIDO authenticator.")]
        public string FidoOrigin { get; set; }
        [DataMember]
        [Description("To group components to be handled as parts of the same solution.")]
        public string SolutionKey { get; set; }
    }

    [DataContract]
    public class ComponentState
    {
        /// <summary>
        /// SwaggerWcfHidden removes this member from the generated Swagger description, but
        /// DataMember still puts it on the wire.
        /// </summary>
        [DataMember]
        [SwaggerWcfHidden]
        public int Compatibility { get; set; }
        [DataMember]
        [Description("Component version. Used for statistics.")]
        public string Version { get; set; }

        /// <summary>
        /// Used for log output and writes both members in a fixed Name=Value form.
        /// </summary>
        public override string ToString()
        {
            return $"Compatibility={Compatibility}, Version={Version}";
        }
    }
}
