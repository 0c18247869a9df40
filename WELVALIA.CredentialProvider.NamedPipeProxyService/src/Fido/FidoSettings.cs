/*
 * Holds a FIDO origin, global FIDO settings and a metadata service access token, either created
 * empty or copied field by field from an OfflineFido.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Fido
{
    public class FidoSettings
    {
        public FidoSettings() { }

        /// <summary>
        /// Private, so that an OfflineFido can only be converted through FromOfflineFido, which
        /// checks for null first.
        /// </summary>
        private FidoSettings(OfflineFido fido)
        {
            this.Origin = fido.Origin;
            this.Settings = fido.GlobalSettings;
            this.MetadataServiceAccessToken = fido.MetadataServiceAccessToken;
        }

        /// <summary>
        /// Returns null for a null input, so a caller with no offline FIDO data gets null rather
        /// than a NullReferenceException.
        /// </summary>
        public static FidoSettings FromOfflineFido(OfflineFido fido)
        {
            if (fido != null)
            {
                return new FidoSettings(fido);
            }
            else { return null; }

        }

        public string Origin { get; set; }        

        public FIDOSettings Settings { get; set; }

        public string MetadataServiceAccessToken { get; set; }
    }
}
