// Stand-in for the Fido2 1.x library (not served for net48): parsing and checking of the
// authenticator's answers after the WebAuthn specification: client data, authenticator data,
// attestation statements ("none" and "packed" self attestation) and COSE public keys (ES256, RS256).
// CBOR is read by PeterO.Cbor, signatures are checked by BouncyCastle (Mono's ECDsa is not implemented).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Fido2NetLib.Objects;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using PeterO.Cbor;

namespace Fido2NetLib
{
    /// <summary>The collected client data (clientDataJSON) common to both ceremonies.</summary>
    public abstract class AuthenticatorResponse
    {
        protected AuthenticatorResponse(byte[] clientDataJson)
        {
            if (clientDataJson == null || clientDataJson.Length == 0)
            {
                throw new Fido2VerificationException("clientDataJSON is missing");
            }
            Raw = clientDataJson;
            try
            {
                var clientData = JObject.Parse(Encoding.UTF8.GetString(clientDataJson));
                Type = (string)clientData["type"];
                Challenge = Base64UrlConverter.Decode((string)clientData["challenge"]);
                Origin = (string)clientData["origin"];
            }
            catch (Exception e) when (!(e is Fido2VerificationException))
            {
                throw new Fido2VerificationException("clientDataJSON is not valid: " + e.Message);
            }
        }

        public byte[] Raw { get; }

        public string Type { get; }

        public byte[] Challenge { get; }

        public string Origin { get; }

        protected void VerifyClientData(string expectedType, byte[] expectedChallenge, string expectedOrigin)
        {
            if (Type != expectedType)
            {
                throw new Fido2VerificationException($"Client data type is '{Type}', expected '{expectedType}'");
            }
            if (expectedChallenge == null || !Challenge.SequenceEqual(expectedChallenge))
            {
                throw new Fido2VerificationException("Challenge does not match the one issued");
            }
            if (Origin != expectedOrigin)
            {
                throw new Fido2VerificationException($"Origin '{Origin}' does not match '{expectedOrigin}'");
            }
        }

        protected byte[] SignedData(byte[] authenticatorData)
        {
            using (var sha = SHA256.Create())
            {
                return authenticatorData.Concat(sha.ComputeHash(Raw)).ToArray();
            }
        }
    }

    public class AuthenticatorAttestationResponse : AuthenticatorResponse
    {
        private readonly AuthenticatorAttestationRawResponse _raw;
        private readonly string _fmt;
        private readonly CBORObject _attStmt;
        private readonly byte[] _authData;

        private AuthenticatorAttestationResponse(AuthenticatorAttestationRawResponse raw) : base(raw.Response.ClientDataJson)
        {
            _raw = raw;
            if (raw.Response.AttestationObject == null)
            {
                throw new Fido2VerificationException("attestationObject is missing");
            }
            try
            {
                var attestationObject = CBORObject.DecodeFromBytes(raw.Response.AttestationObject);
                _fmt = attestationObject["fmt"].AsString();
                _attStmt = attestationObject["attStmt"];
                _authData = attestationObject["authData"].GetByteString();
            }
            catch (Exception e)
            {
                throw new Fido2VerificationException("attestationObject is not valid: " + e.Message);
            }
        }

        public static AuthenticatorAttestationResponse Parse(AuthenticatorAttestationRawResponse rawResponse)
        {
            if (rawResponse?.Response == null)
            {
                throw new Fido2VerificationException("Attestation response is missing");
            }
            return new AuthenticatorAttestationResponse(rawResponse);
        }

        /// <summary>
        /// Unlike the library's VerifyAsync, this stub takes no metadata service and no token
        /// binding id, so it checks neither.
        /// </summary>
        internal async Task<AttestationVerificationSuccess> VerifyAsync(CredentialCreateOptions options, Fido2.Configuration config,
            IsCredentialIdUniqueToUserAsyncDelegate isCredentialIdUniqueToUser)
        {
            if (_raw.Type != PublicKeyCredentialType.PublicKey)
            {
                throw new Fido2VerificationException("Credential type must be public-key");
            }
            VerifyClientData("webauthn.create", options.Challenge, config.Origin);

            var authData = new AuthenticatorData(_authData);
            authData.Verify(options.Rp.Id, options.AuthenticatorSelection?.UserVerification == UserVerificationRequirement.Required);
            if (authData.CredentialId == null)
            {
                throw new Fido2VerificationException("Authenticator data holds no attested credential");
            }
            if (_raw.Id == null || !_raw.Id.SequenceEqual(authData.CredentialId))
            {
                throw new Fido2VerificationException("Credential id does not match the authenticator data");
            }
            var alg = CoseKey.Algorithm(authData.CredentialPublicKey);
            if (!options.PubKeyCredParams.Any(p => p.Alg == alg))
            {
                throw new Fido2VerificationException($"Credential algorithm {alg} was not offered");
            }

            // This stub accepts only the none format and packed self attestation. The library also
            // verifies formats such as fido-u2f, tpm and android-key, and packed statements with
            // an x5c certificate chain. Here all of those end in the not-supported or
            // certificate-chain errors.
            switch (_fmt)
            {
                case "none":
                    if (_attStmt == null || _attStmt.Type != CBORType.Map || _attStmt.Count != 0)
                    {
                        throw new Fido2VerificationException("Attestation format none must have an empty statement");
                    }
                    break;
                case "packed":
                    VerifyPacked(authData, alg);
                    break;
                default:
                    throw new Fido2VerificationException($"Attestation format '{_fmt}' is not supported");
            }

            if (!await isCredentialIdUniqueToUser(new IsCredentialIdUniqueToUserParams(authData.CredentialId, options.User)))
            {
                throw new Fido2VerificationException("Credential id is already registered to this user");
            }

            return new AttestationVerificationSuccess
            {
                CredentialId = authData.CredentialId,
                PublicKey = authData.CredentialPublicKey,
                User = options.User,
                Counter = authData.SignCount
            };
        }

        /// <summary>Self attestation: the credential key signs authData || SHA-256(clientDataJSON).</summary>
        private void VerifyPacked(AuthenticatorData authData, long credentialAlg)
        {
            if (_attStmt == null || _attStmt.Type != CBORType.Map || _attStmt["alg"] == null || _attStmt["sig"] == null)
            {
                throw new Fido2VerificationException("Packed attestation statement lacks alg or sig");
            }
            if (_attStmt["x5c"] != null || _attStmt["ecdaaKeyId"] != null)
            {
                throw new Fido2VerificationException("Packed attestation with a certificate chain or ECDAA is not supported");
            }
            if (_attStmt["alg"].AsNumber().ToInt64Checked() != credentialAlg)
            {
                throw new Fido2VerificationException("Self attestation algorithm differs from the credential's");
            }
            if (!CoseKey.Verify(authData.CredentialPublicKey, SignedData(_authData), _attStmt["sig"].GetByteString()))
            {
                throw new Fido2VerificationException("Self attestation signature is not valid");
            }
        }
    }

    public class AuthenticatorAssertionResponse : AuthenticatorResponse
    {
        private readonly AuthenticatorAssertionRawResponse _raw;

        private AuthenticatorAssertionResponse(AuthenticatorAssertionRawResponse raw) : base(raw.Response.ClientDataJson)
        {
            _raw = raw;
        }

        public static AuthenticatorAssertionResponse Parse(AuthenticatorAssertionRawResponse rawResponse)
        {
            if (rawResponse?.Response == null)
            {
                throw new Fido2VerificationException("Assertion response is missing");
            }
            return new AuthenticatorAssertionResponse(rawResponse);
        }

        internal async Task<AssertionVerificationResult> VerifyAsync(AssertionOptions options, Fido2.Configuration config,
            byte[] storedPublicKey, uint storedSignatureCounter, IsUserHandleOwnerOfCredentialIdAsync isUserHandleOwnerOfCredId)
        {
            if (_raw.Type != PublicKeyCredentialType.PublicKey || _raw.Id == null)
            {
                throw new Fido2VerificationException("Credential type must be public-key, with an id");
            }
            if (options.AllowCredentials != null && options.AllowCredentials.Count > 0 &&
                !options.AllowCredentials.Any(c => c.Id != null && c.Id.SequenceEqual(_raw.Id)))
            {
                throw new Fido2VerificationException("Credential id is not among the allowed credentials");
            }
            var userHandle = _raw.Response.UserHandle;
            if (userHandle != null)
            {
                if (userHandle.Length == 0 ||
                    !await isUserHandleOwnerOfCredId(new IsUserHandleOwnerOfCredentialIdParams(_raw.Id, userHandle)))
                {
                    throw new Fido2VerificationException("User handle does not own the credential id");
                }
            }
            VerifyClientData("webauthn.get", options.Challenge, config.Origin);

            var authDataBytes = _raw.Response.AuthenticatorData;
            var authData = new AuthenticatorData(authDataBytes);
            authData.Verify(options.RpId, options.UserVerification == UserVerificationRequirement.Required);

            if (_raw.Response.Signature == null || !CoseKey.Verify(storedPublicKey, SignedData(authDataBytes), _raw.Response.Signature))
            {
                throw new Fido2VerificationException("Assertion signature is not valid");
            }
            // A counter that does not grow (while either side counts) points to a cloned authenticator.
            if ((authData.SignCount != 0 || storedSignatureCounter != 0) && authData.SignCount <= storedSignatureCounter)
            {
                throw new Fido2VerificationException("Signature counter did not increase");
            }

            return new AssertionVerificationResult
            {
                Status = "ok",
                ErrorMessage = string.Empty,
                CredentialId = _raw.Id,
                Counter = authData.SignCount
            };
        }
    }

    /// <summary>rpIdHash(32) flags(1) signCount(4) [aaguid(16) idLength(2) credentialId coseKey] [extensions].</summary>
    internal class AuthenticatorData
    {
        private const byte UserPresent = 0x01, UserVerified = 0x04, AttestedCredentialData = 0x40;
        private readonly byte[] _rpIdHash;
        private readonly byte _flags;

        public AuthenticatorData(byte[] data)
        {
            if (data == null || data.Length < 37)
            {
                throw new Fido2VerificationException("Authenticator data is too short");
            }
            _rpIdHash = data.Take(32).ToArray();
            _flags = data[32];
            SignCount = (uint)(data[33] << 24 | data[34] << 16 | data[35] << 8 | data[36]);
            if ((_flags & AttestedCredentialData) == 0)
            {
                return;
            }
            if (data.Length < 55)
            {
                throw new Fido2VerificationException("Attested credential data is too short");
            }
            var idLength = data[53] << 8 | data[54];
            if (data.Length < 55 + idLength)
            {
                throw new Fido2VerificationException("Credential id runs past the authenticator data");
            }
            CredentialId = data.Skip(55).Take(idLength).ToArray();
            using (var stream = new MemoryStream(data, 55 + idLength, data.Length - 55 - idLength))
            {
                try
                {
                    CBORObject.Read(stream);
                }
                catch (CBORException e)
                {
                    throw new Fido2VerificationException("Credential public key is not valid CBOR: " + e.Message);
                }
                CredentialPublicKey = data.Skip(55 + idLength).Take((int)stream.Position).ToArray();
            }
        }

        public uint SignCount { get; }

        public byte[] CredentialId { get; }

        public byte[] CredentialPublicKey { get; }

        public void Verify(string rpId, bool userVerificationRequired)
        {
            using (var sha = SHA256.Create())
            {
                if (rpId == null || !_rpIdHash.SequenceEqual(sha.ComputeHash(Encoding.UTF8.GetBytes(rpId))))
                {
                    throw new Fido2VerificationException("RP id hash does not match the relying party id");
                }
            }
            if ((_flags & UserPresent) == 0)
            {
                throw new Fido2VerificationException("User was not present");
            }
            if (userVerificationRequired && (_flags & UserVerified) == 0)
            {
                throw new Fido2VerificationException("User verification is required but was not done");
            }
        }
    }

    /// <summary>COSE_Key (RFC 8152) public keys: EC2 P-256 with ES256 (-7) and RSA with RS256 (-257).</summary>
    internal static class CoseKey
    {
        public const long ES256 = -7, RS256 = -257;
        public static readonly long[] SupportedAlgorithms = { ES256, RS256 };

        public static long Algorithm(byte[] coseKey) => Read(coseKey, out _);

        public static bool Verify(byte[] coseKey, byte[] data, byte[] signature)
        {
            var alg = Read(coseKey, out var key);
            ICipherParameters publicKey;
            try
            {
                publicKey = alg == ES256 ? EcKey(key) : new RsaKeyParameters(false,
                    new BigInteger(1, key[CBORObject.FromObject(-1)].GetByteString()),
                    new BigInteger(1, key[CBORObject.FromObject(-2)].GetByteString()));
            }
            catch (Exception e) when (!(e is Fido2VerificationException))
            {
                throw new Fido2VerificationException("Credential public key is not valid: " + e.Message);
            }
            var signer = SignerUtilities.GetSigner(alg == ES256 ? "SHA-256withECDSA" : "SHA-256withRSA");
            signer.Init(false, publicKey);
            signer.BlockUpdate(data, 0, data.Length);
            try
            {
                return signer.VerifySignature(signature);
            }
            catch (Exception)
            {
                // A signature that is not even well-formed (e.g. bad DER) is simply not valid.
                return false;
            }
        }

        private static ECPublicKeyParameters EcKey(CBORObject key)
        {
            if (key[CBORObject.FromObject(-1)]?.AsInt32Value() != 1)
            {
                throw new Fido2VerificationException("ES256 key must be on curve P-256");
            }
            var x9 = ECNamedCurveTable.GetByName("P-256");
            var point = x9.Curve.CreatePoint(
                new BigInteger(1, key[CBORObject.FromObject(-2)].GetByteString()),
                new BigInteger(1, key[CBORObject.FromObject(-3)].GetByteString()));
            if (!point.IsValid())
            {
                throw new Fido2VerificationException("EC public key is not on its curve");
            }
            return new ECPublicKeyParameters(point, new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H));
        }

        private static long Read(byte[] coseKey, out CBORObject key)
        {
            try
            {
                key = CBORObject.DecodeFromBytes(coseKey);
                var kty = key[CBORObject.FromObject(1)].AsInt32Value();
                var alg = key[CBORObject.FromObject(3)].AsNumber().ToInt64Checked();
                // Only ES256 on an EC2 key (kty 2) and RS256 on an RSA key (kty 3) pass here. The
                // library also accepts other COSE algorithms, such as ES384, PS256 or EdDSA, which
                // in this stub fall through to the unsupported-algorithm error.
                if ((alg == ES256 && kty == 2) || (alg == RS256 && kty == 3))
                {
                    return alg;
                }
            }
            catch (Exception e)
            {
                throw new Fido2VerificationException("Credential public key is not a valid COSE key: " + e.Message);
            }
            throw new Fido2VerificationException("Credential public key algorithm is not supported");
        }
    }
}
