/*
 * Defines the WCF data contracts that carry a stored FIDO credential and its credential
 * descriptor. Every property is serialized through DataMember and described for documentation
 * through a Description attribute. FidoCredential holds the descriptor, the public key, the user
 * handle, and both a signature counter and a separate offline use counter.
 */
using System;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.Fido
{
    [DataContract]
    public class FidoCredential
    {
        #region Variables and Properties

        [DataMember][System.ComponentModel.Description("FIDO credential user ID.")] public byte[] UserId { get; set; }

        [DataMember][System.ComponentModel.Description("FIDO credential descriptor.")] public FidoPublicKeyCredentialDescriptor Descriptor { get; set; }

        [DataMember][System.ComponentModel.Description("FIDO credential public key.")] public byte[] PublicKey { get; set; }

        [DataMember][System.ComponentModel.Description("FIDO credential user handle.")] public byte[] UserHandle { get; set; }

        /// <summary>
        /// UInt32, so the counter runs from 0 to 4294967295; its description asks for a value
        /// advanced offline to be sent back to the server.
        /// </summary>
        [DataMember][System.ComponentModel.Description("FIDO credential signature counter. After offline mode updates the counter, the new counter should be sent back to Authentication Server to synchronize with the credential stored on the Authentication Server.")] public UInt32 SignatureCounter { get; set; }

        [DataMember][System.ComponentModel.Description("FIDO credential origin.")] public string Origin { get; set; }

        /// <summary>
        /// Separate from SignatureCounter: it counts only offline uses of the credential.
        /// </summary>
        [DataMember][System.ComponentModel.Description("How many times the credential was used in offline mode.")] public UInt32 OfflineCounter { get; set; }

        #endregion
    }

    [DataContract]
    public class FidoPublicKeyCredentialDescriptor
    {
        #region Variables and Properties

        /// <summary>
        /// Nullable, so a missing type deserializes as null rather than as the enum's 0, which the
        /// description lists as public-key.
        /// </summary>
        [DataMember][System.ComponentModel.Description("Credential type. Possible values: 0 - public-key.")] public FidoPublicKeyCredentialType? Type { get; set; }

        [DataMember][System.ComponentModel.Description("Credential ID.")] public byte[] Id { get; set; }

        /// <summary>
        /// The transport codes 0 to 3 appear only in the description text.
        /// </summary>
        [DataMember][System.ComponentModel.Description("Array of credential transports. Possible values: 0 - usb, 1 - nfc, 2 - ble, 3 - internal.")] public FidoAuthenticatorTransport[] Transports { get; set; }

        #endregion
    }
}
