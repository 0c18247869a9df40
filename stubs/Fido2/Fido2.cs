// Stand-in for the Fido2 1.x library (not served for net48): the relying party's entry point. It
// issues registration and sign-in options and verifies the authenticator's answers (WebAuthn level 1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Fido2NetLib.Objects;

namespace Fido2NetLib
{
    public delegate Task<bool> IsCredentialIdUniqueToUserAsyncDelegate(IsCredentialIdUniqueToUserParams credentialIdUserParams);

    public delegate Task<bool> IsUserHandleOwnerOfCredentialIdAsync(IsUserHandleOwnerOfCredentialIdParams credentialIdUserHandleParams);

    public class IsCredentialIdUniqueToUserParams
    {
        public IsCredentialIdUniqueToUserParams(byte[] credentialId, User user)
        {
            CredentialId = credentialId;
            User = user;
        }

        public byte[] CredentialId { get; }

        public User User { get; }
    }

    public class IsUserHandleOwnerOfCredentialIdParams
    {
        public IsUserHandleOwnerOfCredentialIdParams(byte[] credentialId, byte[] userHandle)
        {
            CredentialId = credentialId;
            UserHandle = userHandle;
        }

        public byte[] CredentialId { get; }

        public byte[] UserHandle { get; }
    }

    /// <summary>A registration or sign-in answer that fails a WebAuthn check.</summary>
    public class Fido2VerificationException : Exception
    {
        public Fido2VerificationException(string message) : base(message)
        {
        }
    }

    /// <summary>Source of authenticator metadata (only needed to trust full attestation certificates).</summary>
    public interface IMetadataService
    {
    }

    public class MDSMetadata : IMetadataService
    {
        /// <summary>
        /// The FIDO metadata service is an online service that is not reachable here, so a
        /// configured access token is refused; without one the callers pass no metadata service.
        /// </summary>
        public static IMetadataService Instance(string accessToken, string cacheDir)
        {
            throw new NotSupportedException("The FIDO metadata service is not available: leave its access token unset.");
        }
    }

    public class Fido2
    {
        private const uint TimeoutMs = 60000;
        private const int ChallengeSize = 16;
        private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();
        private readonly Configuration _config;

        public Fido2(Configuration config)
        {
            _config = config;
        }

        public class Configuration
        {
            /// <summary>The relying party id: the effective domain the credentials are scoped to.</summary>
            public string ServerDomain { get; set; }

            public string ServerName { get; set; }

            /// <summary>The origin the client data must name, e.g. https://login.example.com.</summary>
            public string Origin { get; set; }

            public IMetadataService MetadataService { get; set; }
        }

        public CredentialCreateOptions RequestNewCredential(User user, List<PublicKeyCredentialDescriptor> excludeCredentials,
            AuthenticatorSelection authenticatorSelection, AttestationConveyancePreference attestationPreference)
        {
            return new CredentialCreateOptions
            {
                Status = "ok",
                ErrorMessage = string.Empty,
                Rp = new PublicKeyCredentialRpEntity { Id = _config.ServerDomain, Name = _config.ServerName },
                User = user,
                Challenge = NewChallenge(),
                PubKeyCredParams = CoseKey.SupportedAlgorithms.Select(a => new PubKeyCredParam { Alg = a }).ToList(),
                Timeout = TimeoutMs,
                Attestation = attestationPreference,
                AuthenticatorSelection = authenticatorSelection ?? new AuthenticatorSelection(),
                ExcludeCredentials = excludeCredentials ?? new List<PublicKeyCredentialDescriptor>()
            };
        }

        public AssertionOptions GetAssertionOptions(IEnumerable<PublicKeyCredentialDescriptor> allowedCredentials,
            UserVerificationRequirement? userVerification, AuthenticationExtensionsClientInputs extensions = null)
        {
            return new AssertionOptions
            {
                Status = "ok",
                ErrorMessage = string.Empty,
                Challenge = NewChallenge(),
                Timeout = TimeoutMs,
                RpId = _config.ServerDomain,
                AllowCredentials = allowedCredentials?.ToList() ?? new List<PublicKeyCredentialDescriptor>(),
                UserVerification = userVerification
            };
        }

        public async Task<CredentialMakeResult> MakeNewCredentialAsync(AuthenticatorAttestationRawResponse attestationResponse,
            CredentialCreateOptions origChallenge, IsCredentialIdUniqueToUserAsyncDelegate isCredentialIdUniqueToUser)
        {
            var parsed = AuthenticatorAttestationResponse.Parse(attestationResponse);
            var success = await parsed.VerifyAsync(origChallenge, _config, isCredentialIdUniqueToUser);
            return new CredentialMakeResult { Status = "ok", ErrorMessage = string.Empty, Result = success };
        }

        /// <summary>
        /// Verifies a sign-in answer against the stored COSE key and counter. Token binding is not
        /// checked (<paramref name="requestTokenBindingId"/> is accepted for the callers' shape).
        /// </summary>
        public async Task<AssertionVerificationResult> MakeAssertionAsync(AuthenticatorAssertionRawResponse assertionResponse,
            AssertionOptions originalOptions, byte[] storedPublicKey, uint storedSignatureCounter,
            IsUserHandleOwnerOfCredentialIdAsync isUserHandleOwnerOfCredId, byte[] requestTokenBindingId = null)
        {
            var parsed = AuthenticatorAssertionResponse.Parse(assertionResponse);
            return await parsed.VerifyAsync(originalOptions, _config, storedPublicKey, storedSignatureCounter, isUserHandleOwnerOfCredId);
        }

        private static byte[] NewChallenge()
        {
            var challenge = new byte[ChallengeSize];
            lock (Random)
            {
                Random.GetBytes(challenge);
            }
            return challenge;
        }
    }
}
