// Stand-in for the Fido2 1.x library (not served for net48): the options, raw responses, results and
// enums the FIDO modules use, with the WebAuthn JSON names; byte arrays travel as base64url.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Fido2NetLib.Objects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Fido2NetLib
{
    public class Fido2ResponseBase
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }
    }

    public class User
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }

    public class PublicKeyCredentialRpEntity
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class PubKeyCredParam
    {
        [JsonProperty("type")]
        public PublicKeyCredentialType Type { get; set; } = PublicKeyCredentialType.PublicKey;

        /// <summary>COSE algorithm number: -7 ES256, -257 RS256.</summary>
        [JsonProperty("alg")]
        public long Alg { get; set; }
    }

    /// <summary>
    /// Unlike the library's CredentialCreateOptions, this stub has no static Create factory and no
    /// extensions member, so callers must fill in each property themselves.
    /// </summary>
    public class CredentialCreateOptions : Fido2ResponseBase
    {
        [JsonProperty("rp")]
        public PublicKeyCredentialRpEntity Rp { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("challenge")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Challenge { get; set; }

        [JsonProperty("pubKeyCredParams")]
        public List<PubKeyCredParam> PubKeyCredParams { get; set; }

        /// <summary>Milliseconds.</summary>
        [JsonProperty("timeout")]
        public uint Timeout { get; set; }

        [JsonProperty("attestation")]
        public AttestationConveyancePreference Attestation { get; set; }

        [JsonProperty("authenticatorSelection")]
        public AuthenticatorSelection AuthenticatorSelection { get; set; }

        [JsonProperty("excludeCredentials")]
        public List<PublicKeyCredentialDescriptor> ExcludeCredentials { get; set; }
    }

    /// <summary>
    /// This stub has no static Create factory and no extensions member, unlike the library's
    /// AssertionOptions, so callers set each property directly.
    /// </summary>
    public class AssertionOptions : Fido2ResponseBase
    {
        [JsonProperty("challenge")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Challenge { get; set; }

        /// <summary>Milliseconds.</summary>
        [JsonProperty("timeout")]
        public uint Timeout { get; set; }

        [JsonProperty("rpId")]
        public string RpId { get; set; }

        [JsonProperty("allowCredentials")]
        public List<PublicKeyCredentialDescriptor> AllowCredentials { get; set; }

        [JsonProperty("userVerification", NullValueHandling = NullValueHandling.Ignore)]
        public UserVerificationRequirement? UserVerification { get; set; }
    }

    /// <summary>The client's answer to navigator.credentials.create, as the browser's JSON gives it.</summary>
    public class AuthenticatorAttestationRawResponse
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("rawId")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] RawId { get; set; }

        [JsonProperty("type")]
        public PublicKeyCredentialType? Type { get; set; }

        [JsonProperty("response")]
        public ResponseData Response { get; set; }

        public class ResponseData
        {
            [JsonProperty("attestationObject")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] AttestationObject { get; set; }

            [JsonProperty("clientDataJSON")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] ClientDataJson { get; set; }
        }
    }

    /// <summary>The client's answer to navigator.credentials.get, as the browser's JSON gives it.</summary>
    public class AuthenticatorAssertionRawResponse
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("rawId")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] RawId { get; set; }

        [JsonProperty("type")]
        public PublicKeyCredentialType? Type { get; set; }

        [JsonProperty("response")]
        public AssertionResponse Response { get; set; }

        public class AssertionResponse
        {
            [JsonProperty("authenticatorData")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] AuthenticatorData { get; set; }

            [JsonProperty("signature")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] Signature { get; set; }

            [JsonProperty("clientDataJSON")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] ClientDataJson { get; set; }

            [JsonProperty("userHandle")]
            [JsonConverter(typeof(Base64UrlConverter))]
            public byte[] UserHandle { get; set; }
        }
    }

    /// <summary>
    /// This stub holds only the credential id, public key, user and counter; the library's class
    /// also reports more, such as the authenticator's AAGUID and the credential type.
    /// </summary>
    public class AttestationVerificationSuccess
    {
        public byte[] CredentialId { get; set; }

        /// <summary>The credential's COSE key, as the authenticator data holds it.</summary>
        public byte[] PublicKey { get; set; }

        public User User { get; set; }

        public uint Counter { get; set; }
    }

    public class CredentialMakeResult : Fido2ResponseBase
    {
        public AttestationVerificationSuccess Result { get; set; }
    }

    public class AssertionVerificationResult : Fido2ResponseBase
    {
        public byte[] CredentialId { get; set; }

        public uint Counter { get; set; }
    }

    /// <summary>Byte arrays as unpadded base64url text (RFC 4648 section 5).</summary>
    public class Base64UrlConverter : JsonConverter<byte[]>
    {
        public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Encode(value));
        }

        public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType != JsonToken.String)
            {
                throw new JsonSerializationException("Expected a base64url string, got " + reader.TokenType);
            }
            return Decode((string)reader.Value);
        }

        internal static string Encode(byte[] value) => Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        internal static byte[] Decode(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }

    public static class EnumExtensions
    {
        /// <summary>Parses an enum from its WebAuthn text (e.g. "cross-platform") or its member name.</summary>
        public static TEnum ToEnum<TEnum>(this string value, bool ignoreCase = true) where TEnum : struct, Enum
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var text = field.GetCustomAttribute<EnumMemberAttribute>()?.Value;
                if (string.Equals(value, text, comparison) || string.Equals(value, field.Name, comparison))
                {
                    return (TEnum)field.GetValue(null);
                }
            }
            throw new ArgumentException($"'{value}' is not a value of {typeof(TEnum).Name}");
        }
    }
}

namespace Fido2NetLib.Objects
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PublicKeyCredentialType
    {
        [EnumMember(Value = "public-key")] PublicKey
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AuthenticatorTransport
    {
        [EnumMember(Value = "usb")] Usb,
        [EnumMember(Value = "nfc")] Nfc,
        [EnumMember(Value = "ble")] Ble,
        [EnumMember(Value = "internal")] Internal
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserVerificationRequirement
    {
        [EnumMember(Value = "required")] Required,
        [EnumMember(Value = "preferred")] Preferred,
        [EnumMember(Value = "discouraged")] Discouraged
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AuthenticatorAttachment
    {
        [EnumMember(Value = "platform")] Platform,
        [EnumMember(Value = "cross-platform")] CrossPlatform
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AttestationConveyancePreference
    {
        [EnumMember(Value = "none")] None,
        [EnumMember(Value = "indirect")] Indirect,
        [EnumMember(Value = "direct")] Direct
    }

    public class PublicKeyCredentialDescriptor
    {
        public PublicKeyCredentialDescriptor()
        {
        }

        public PublicKeyCredentialDescriptor(byte[] credentialId)
        {
            Id = credentialId;
            Type = PublicKeyCredentialType.PublicKey;
        }

        [JsonProperty("type")]
        public PublicKeyCredentialType? Type { get; set; }

        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("transports", NullValueHandling = NullValueHandling.Ignore)]
        public AuthenticatorTransport[] Transports { get; set; }
    }

    public class AuthenticatorSelection
    {
        [JsonProperty("authenticatorAttachment", NullValueHandling = NullValueHandling.Ignore)]
        public AuthenticatorAttachment? AuthenticatorAttachment { get; set; }

        [JsonProperty("requireResidentKey")]
        public bool RequireResidentKey { get; set; }

        [JsonProperty("userVerification")]
        public UserVerificationRequirement UserVerification { get; set; }
    }

    /// <summary>Client extension inputs; no extension is asked for, so it has no members.</summary>
    public class AuthenticationExtensionsClientInputs
    {
    }
}

namespace Fido2NetLib.Development
{
    using Fido2NetLib.Objects;

    /// <summary>A registered credential as the relying party keeps it.</summary>
    public class StoredCredential
    {
        public byte[] UserId { get; set; }

        public PublicKeyCredentialDescriptor Descriptor { get; set; }

        public byte[] PublicKey { get; set; }

        public byte[] UserHandle { get; set; }

        public uint SignatureCounter { get; set; }
    }
}
