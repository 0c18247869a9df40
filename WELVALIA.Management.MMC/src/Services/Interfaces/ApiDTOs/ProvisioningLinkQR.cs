/*
 * Pairs a provisioning link with a QR code of that link, encoded as base64 text.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class ProvisioningLinkQR
    {
        [DataMember]
        [Description("Provisioning link url.")]
        public string Url { get; set; }

        [DataMember]
        [Description("QR code with provisioning link, as base64.")]
        public string QRCode { get; set; }
    }
}
