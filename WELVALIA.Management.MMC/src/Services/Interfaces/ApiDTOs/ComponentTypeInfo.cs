using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Information about type of component.
    /// </summary>
    [DataContract]
    public class ComponentTypeInfo
    {
        /// <summary>
        /// Unique identifier.
        /// </summary>
        [DataMember, Description("Unique identifier.")]
        public string Key { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        [DataMember, Description("Display name.")]
        public string Name { get; set; }

        /// <summary>
        /// Additional description for IP whitelisting settings.
        /// </summary>
        [DataMember, Description("Additional description for IP whitelisting settings.")]
        public string Description_ForIpWhitelisting { get; set; }

        /// <summary>
        /// Show in whitelist settings and allow users whitelisting.
        /// </summary>
        [DataMember, Description("Show in whitelist settings and allow users whitelisting.")]
        public bool SupportsWhitelist { get; set; }

        /// <summary>
        /// If it belongs to the webs handled by ALRILIX IISFilter.
        /// </summary>
        [DataMember, Description("If it belongs to the webs handled by ALRILIX IISFilter.")]
        public bool IsIisFilter { get; set; }

        /// <summary>
        /// If it should be shown in the lists of components in Web console.
        /// </summary>
        [DataMember, Description("If it should be shown in the lists of components in Web console.")]
        public bool ShownInComponentLists { get; set; }

        /// <summary>
        /// If it should be shown in statistics on dashboards.
        /// </summary>
        [DataMember, Description("If it should be shown in statistics on dashboards.")]
        public bool ShownInStatistics { get; set; }

        /// <summary>
        /// If more components than 1 exist. Used only for UI behavior in e.g. Web console.
        /// </summary>
        [DataMember, Description("If more components than 1 exist. Used only for UI behavior in e.g. Web console.")]
        public bool HasMoreComponents { get; set; }

        /// <summary>
        /// If the components pre-load MRKs for possible offline logins.
        /// </summary>
        [DataMember, Description("If the components pre-load MRKs for possible offline logins.")]
        public bool HasPreLoadedMrk { get; set; }

        /// <summary>
        /// If it has the basic settings (Enabled, Allow non-2FA users).
        /// </summary>
        [DataMember, Description("If it has the basic settings (Enabled, Allow non-2FA users).")]
        public bool HasComponentSettings { get; set; }

        /// <summary>
        /// If it has the local login settings.
        /// </summary>
        [DataMember, Description("If it has the local login settings.")]
        public bool HasLocalLoginSettings { get; set; }

        /// <summary>
        /// If new components of this type can be registered.
        /// </summary>
        [DataMember, Description("If new components of this type can be registered.")]
        public bool CanBeRegistered { get; set; }

        /// <summary>
        /// If the registered components can be unregistered.
        /// </summary>
        [DataMember, Description("If the registered components can be unregistered.")]
        public bool CanBeUnregistered { get; set; }

        /// <summary>
        /// If it is a system (ALRILIX internal) component.
        /// </summary>
        [DataMember, Description("If it is a system (ALRILIX internal) component.")]
        public bool IsSystemComponent { get; set; }

        /// <summary>
        /// If the components supports FIDO.
        /// </summary>
        [DataMember, Description("If the components supports FIDO.")]
        public bool SupportsFIDO { get; set; }
    
        /// <summary>
        /// If the components use automatically configured local FIDO origin.
        /// </summary>
        [DataMember, Description("If the components use automatically configured local FIDO origin.")]
        public bool FIDO_UseLocalOrigin { get; set; }

        /// <summary>
        /// Whether components can be grouped to be handled as parts of the same solution.
        /// </summary>
        [DataMember, Description("Whether components can be grouped to be handled as parts of the same solution.")]
        public bool HasSolutions { get; set; }

        /// <summary>
        /// If set, components of this component type (and of other component types with the same value of this property) can be handled as parts of the same solution.
        /// </summary>
        [DataMember, Description("If set, components of this component type (and of other component types with the same value of this property) can be handled as parts of the same solution.")]
        public string SolutionTypeKey { get; set; }
    }
}
