/*
 * Data contract that bundles what a component needs for FIDO checks: the credential list, the
 * global FIDO settings, the origin this component uses, and the metadata service access token
 * configured on the Authentication Server.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class OfflineFido
    {
        [DataMember, Description("Fido credentials.")]
        public List<FidoCredential> Credentials { get; set; }
        [DataMember, Description("Global settings of FIDO authentication.")]
        public FIDOSettings GlobalSettings { get; set; }
        [DataMember, Description("FIDO origin to be used at this component.")]
        public string Origin { get; set; }
        [DataMember, Description("FIDO Alliance Metadata Service (MDS) Access Token currently configured at the Authentication Server.")]
        public string MetadataServiceAccessToken { get; set; }
    }
}
