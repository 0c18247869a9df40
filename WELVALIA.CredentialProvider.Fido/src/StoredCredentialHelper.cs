/*
 * Converts credentials in both directions between the library's types and the service's Fido
 * types, copying byte arrays so that the result shares no buffer with the source. Transports map
 * one-to-one over Usb, Nfc, Ble and Internal, and the credential type maps only for PublicKey; any
 * other value throws InvalidCastException. Null arrays and null optional fields stay null.
 */
using WELVALIA.Services.Interfaces.Fido;
using Fido2NetLib;
using Fido2NetLib.Development;
using Fido2NetLib.Objects;
using System;
using System.Linq;

namespace WELVALIA.CredentialProvider.Fido
{
    public class StoredCredentialHelper
    {
        /// <summary>
        /// Converts a library descriptor to a service descriptor; Export calls it for the
        /// credential's descriptor.
        /// </summary>
        public static FidoPublicKeyCredentialDescriptor ExportPK(PublicKeyCredentialDescriptor pk)
        {
            return new FidoPublicKeyCredentialDescriptor
            {
                Id = pk.Id?.ToArray(),
                Transports = pk.Transports != null ? Array.ConvertAll(pk.Transports, (t) =>
                {
                    switch (t)
                    {
                        case AuthenticatorTransport.Usb: return FidoAuthenticatorTransport.Usb;
                        case AuthenticatorTransport.Nfc: return FidoAuthenticatorTransport.Nfc;
                        case AuthenticatorTransport.Ble: return FidoAuthenticatorTransport.Ble;
                        case AuthenticatorTransport.Internal: return FidoAuthenticatorTransport.Internal;
                        // A transport outside the four listed fails the whole conversion instead
                        // of being dropped.
                        default: throw new InvalidCastException($"Unknown authenthication transport {t}");
                    }
                }) : null,
                Type = pk.Type.HasValue ? (pk.Type.Value == PublicKeyCredentialType.PublicKey ? (FidoPublicKeyCredentialType?)FidoPublicKeyCredentialType.PublicKey : throw new InvalidCastException($"Unknown public key credential type {pk.Type.Value}")) : null
            };
        }

        /// <summary>
        /// The library credential has no origin, so the caller supplies it; the signature counter
        /// is copied unchanged.
        /// </summary>
        public static FidoCredential Export(StoredCredential credential, string origin)
        {
            return new FidoCredential
            {
                UserId = credential.UserId?.ToArray(),
                Descriptor = ExportPK(credential.Descriptor),
                PublicKey = credential.PublicKey?.ToArray(),
                UserHandle = credential.UserHandle?.ToArray(),
                SignatureCounter = credential.SignatureCounter,
                Origin = origin
            };
        }

        /// <summary>
        /// Inverse of ExportPK; FidoManagementCP uses it to build the allowed-credential list for
        /// login options.
        /// </summary>
        public static PublicKeyCredentialDescriptor ImportPK(FidoPublicKeyCredentialDescriptor fidoPK)
        {
            return new PublicKeyCredentialDescriptor
            {
                Id = fidoPK.Id?.ToArray(),
                Transports = fidoPK.Transports != null ? Array.ConvertAll(fidoPK.Transports, (t) =>
                {
                    switch (t)
                    {
                        case FidoAuthenticatorTransport.Usb: return AuthenticatorTransport.Usb;
                        case FidoAuthenticatorTransport.Nfc: return AuthenticatorTransport.Nfc;
                        case FidoAuthenticatorTransport.Ble: return AuthenticatorTransport.Ble;
                        case FidoAuthenticatorTransport.Internal: return AuthenticatorTransport.Internal;
                        default: throw new InvalidCastException($"Unknown authenthication transport {t}");
                    }
                }) : null,
                Type = fidoPK.Type.HasValue ? (fidoPK.Type.Value == FidoPublicKeyCredentialType.PublicKey ? (PublicKeyCredentialType?)PublicKeyCredentialType.PublicKey : throw new InvalidCastException($"Unknown public key credential type {fidoPK.Type.Value}")) : null
            };
        }

        /// <summary>
        /// Inverse of Export except that Origin is dropped; MakeAssertion uses the public key and
        /// signature counter of the result for verification, and a null credential throws on the
        /// first member access.
        /// </summary>
        public static StoredCredential Import(FidoCredential credential)
        {
            return new StoredCredential
            {
                UserId = credential.UserId?.ToArray(),
                Descriptor = ImportPK(credential.Descriptor),
                PublicKey = credential.PublicKey?.ToArray(),
                UserHandle = credential.UserHandle?.ToArray(),
                SignatureCounter = credential.SignatureCounter
            };
        }
    }
}
