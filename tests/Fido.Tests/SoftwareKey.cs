/*
 * Acts as a WebAuthn authenticator for the tests: each instance has one P-256 key and a random
 * credential id, answers registration with the public key, and answers sign-in with signatures
 * from the private key. MakeCredential must run first, because it stores the user handle that
 * GetAssertion sends back. Both answers go through AuthenticatorData and its shared counter, so
 * registration carries 0 and the sign-ins after it carry 1, 2 and so on.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using PeterO.Cbor;

namespace Fido.Tests
{
    /// <summary>
    /// A security key in software, answering as a browser passes on a key's answers: one ES256 key
    /// (P-256, signed with BouncyCastle, as Mono's ECDsa is not implemented), "none" attestation in
    /// CBOR, and a signature counter that grows with each sign-in.
    /// </summary>
    internal class SoftwareKey
    {
        /// <summary>
        /// The one key pair: its public point goes into the COSE key at registration, and its
        /// private half signs every assertion.
        /// </summary>
        private readonly AsymmetricCipherKeyPair _key;
        /// <summary>
        /// MakeCredential takes this from the creation options' user id and GetAssertion returns it
        /// as userHandle; it is null until registration.
        /// </summary>
        private byte[] _userHandle;
        private uint _counter;

        public SoftwareKey()
        {
            var generator = new ECKeyPairGenerator();
            // SecP256r1 is the NIST P-256 curve that COSE algorithm -7 (ES256) requires.
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            _key = generator.GenerateKeyPair();
            CredentialId = new byte[16];
            new SecureRandom().NextBytes(CredentialId);
        }

        public byte[] CredentialId { get; }

        /// <summary>
        /// The answer to the core's creation options (its CredentialRequest JSON) as MakeCredential
        /// takes it; challenge replaces the one the options hold.
        /// </summary>
        public string MakeCredential(string credentialRequest, string origin, byte[] challenge = null)
        {
            var request = JObject.Parse(credentialRequest);
            var options = request["credentialCreateOptions"];
            // Kept as raw bytes decoded from base64url, so GetAssertion can encode it again
            // unchanged.
            _userHandle = FromBase64Url((string)options["user"]["id"]);

            // Normalize puts the point in affine form, so AffineXCoord and AffineYCoord are the
            // real x and y.
            var q = ((ECPublicKeyParameters)_key.Public).Q.Normalize();
            // COSE key map: kty 1 = 2 (EC2), alg 3 = -7 (ES256), crv -1 = 1 (P-256), then x at -2
            // and y at -3 as 32-byte big-endian values.
            var coseKey = CBORObject.NewMap().Add(1, 2).Add(3, -7).Add(-1, 1)
                .Add(-2, q.AffineXCoord.GetEncoded()).Add(-3, q.AffineYCoord.GetEncoded()).EncodeToBytes();
            // Attested credential data is 16 zero bytes as the AAGUID, the id length as two
            // big-endian bytes (16 gives 0x00 0x10), the id, then the COSE key.
            var attestedCredential = new byte[16]
                .Concat(new[] { (byte)(CredentialId.Length >> 8), (byte)CredentialId.Length })
                .Concat(CredentialId).Concat(coseKey);
            // User present, user verified, attested credential data.
            var authData = AuthenticatorData((string)options["rp"]["id"], 0x45).Concat(attestedCredential).ToArray();
            var attestationObject = CBORObject.NewMap().Add("fmt", "none").Add("attStmt", CBORObject.NewMap()).Add("authData", authData);

            return new JObject
            {
                ["requestId"] = request["id"],
                ["authenticatorAttestationRawResponse"] = new JObject
                {
                    ["id"] = ToBase64Url(CredentialId),
                    ["rawId"] = ToBase64Url(CredentialId),
                    ["type"] = "public-key",
                    ["response"] = new JObject
                    {
                        ["attestationObject"] = ToBase64Url(attestationObject.EncodeToBytes()),
                        ["clientDataJSON"] = ToBase64Url(ClientData("webauthn.create", challenge ?? FromBase64Url((string)options["challenge"]), origin)),
                    },
                },
            }.ToString();
        }

        /// <summary>
        /// The answer to the core's sign-in options (its AssertionRequest JSON) as MakeAssertion
        /// takes it; spoilSignature flips one bit of the signature.
        /// </summary>
        public string GetAssertion(string assertionRequest, string origin, bool spoilSignature = false)
        {
            var request = JObject.Parse(assertionRequest);
            var options = request["assertionOptions"];
            // Flags 0x05 mean user present and verified with no attested data, so the
            // authenticator data here is just 37 bytes.
            var authData = AuthenticatorData((string)options["rpId"], 0x05);
            var clientData = ClientData("webauthn.get", FromBase64Url((string)options["challenge"]), origin);

            // SHA-256withECDSA hashes the input itself and returns a DER-encoded signature, the
            // form ES256 assertions carry.
            var signer = SignerUtilities.GetSigner("SHA-256withECDSA");
            signer.Init(true, _key.Private);
            // The signed bytes are the authenticator data followed by SHA-256 of the exact
            // clientDataJSON bytes sent below.
            var signed = authData.Concat(Sha256(clientData)).ToArray();
            signer.BlockUpdate(signed, 0, signed.Length);
            var signature = signer.GenerateSignature();
            // Flipping the low bit of the last byte keeps the length and DER layout but makes
            // verification fail.
            if (spoilSignature)
                signature[signature.Length - 1] ^= 1;

            return new JObject
            {
                ["requestId"] = request["id"],
                ["authenticatorAssertionRawResponse"] = new JObject
                {
                    ["id"] = ToBase64Url(CredentialId),
                    ["rawId"] = ToBase64Url(CredentialId),
                    ["type"] = "public-key",
                    ["response"] = new JObject
                    {
                        ["authenticatorData"] = ToBase64Url(authData),
                        ["signature"] = ToBase64Url(signature),
                        ["clientDataJSON"] = ToBase64Url(clientData),
                        ["userHandle"] = ToBase64Url(_userHandle),
                    },
                },
            }.ToString();
        }

        /// <summary>
        /// SHA-256 of the RP id, the flags and the signature counter (big-endian), counting this use.
        /// </summary>
        private byte[] AuthenticatorData(string rpId, byte flags)
        {
            var counter = _counter++;
            // The result is a 32-byte rpId hash, one flags byte and four big-endian counter bytes:
            // counter 258 gives 00 00 01 02.
            return Sha256(Encoding.UTF8.GetBytes(rpId))
                .Concat(new[] { flags, (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter })
                .ToArray();
        }

        private static byte[] ClientData(string type, byte[] challenge, string origin)
        {
            return Encoding.UTF8.GetBytes(new JObject { ["type"] = type, ["challenge"] = ToBase64Url(challenge), ["origin"] = origin }.ToString());
        }

        private static byte[] Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data);
        }

        private static string ToBase64Url(byte[] data)
        {
            // This is base64url without padding: 3 bytes give 4 characters with no '=', and '+'
            // and '/' become '-' and '_'.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            // Restores the padding: 22 characters get (4 - 2) % 4 = 2 '=' signs, and 24 characters
            // get none.
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }
}
