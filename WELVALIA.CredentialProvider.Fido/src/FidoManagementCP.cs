/*
 * Builds FIDO2 login challenges and verifies the signed answers, linking the two through a request
 * identifier kept in a static store that all instances share. AssertionOptions asks the library
 * for options over the user's credentials, stores them under a random identifier and returns both
 * as JSON. MakeAssertion parses the client's JSON reply, removes the matching options from the
 * store, checks the origin, and has the library verify the signature against the stored public key
 * and counter. Both paths get their library instance from ReinitialiseFidoLib, which rebuilds it
 * when the origin or the metadata token changes. The constructor first probes the runtime and
 * refuses to build on an unsuitable one.
 */
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;
using Fido2NetLib;
using Fido2NetLib.Objects;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace WELVALIA.CredentialProvider.Fido
{
    public class FidoManagementCP : IFidoCP
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so every instance shares one store; the constructor keeps the existing store,
        /// so pending challenges held by earlier instances remain.
        /// </summary>
        private static IFidoStorage _fidoStorage = new InMemoryFidoStorage();
        /// <summary>
        /// Cached library instance, built lazily by ReinitialiseFidoLib; it stays null until the
        /// first call.
        /// </summary>
        private Fido2 _fido2Lib;
        /// <summary>
        /// Together with _origin, records the values the cached library was built with; every call
        /// compares against them to decide whether to rebuild.
        /// </summary>
        private string _metadataServiceAccessToken;
        private string _origin;

        public FidoManagementCP(string metadataServiceAccessToken)
        {
            try
            {
                // Each check touches an API that fails to load on an unsuitable runtime, turning
                // that failure into WelvaliaFidoNotSupportedException.
                CheckNet47();

                Logger.Trace(".NET 4.7.2 detection successful");
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, ".NET 4.7.2 detection failed");

                throw new WelvaliaFidoNotSupportedException();
            }

            try
            {
                CheckNetStandard();

                Logger.Trace(".NET standard detection successful");
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, ".NET standard detection failed");

                throw new WelvaliaFidoNotSupportedException();
            }

            // The field initializer has already set the store, so a new store is created only if
            // the field is null.
            _fidoStorage = _fidoStorage ?? new InMemoryFidoStorage();
            // Recorded as the last token, yet the first ReinitialiseFidoLib call still builds the
            // library, because the library is null at that point.
            _metadataServiceAccessToken = metadataServiceAccessToken;
        }

        /// <summary>
        /// With NoInlining this method is compiled separately, so a missing runtime member fails
        /// when it is called inside the constructor's try block, not when the constructor itself is
        /// compiled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckNet47()
        {
            using (var dsa = DSA.Create(512))
            {
                Logger.Trace("Detection test value: {0}", dsa.KeySize);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckNetStandard()
        {
            // Touching Memory<byte> forces that type to load; a default instance has length 0.
            Memory<byte> m = default;

            Logger.Trace("Detection test value: {0}", m.Length);
        }

        public string AssertionOptions(List<FidoCredential> credentials, FIDOSettings config, string origin, string metadataServiceAccessToken)
        {
            // Reuses the cached library or rebuilds it for this origin and token.
            Fido2 fido2 = ReinitialiseFidoLib(origin, metadataServiceAccessToken);

            // Each stored descriptor is converted to the library's descriptor type, the configured
            // user verification value is converted to the library enum, and no extensions are
            // passed.
            var assertionOptions = fido2.GetAssertionOptions(
                credentials.ConvertAll((c) => { return StoredCredentialHelper.ImportPK(c.Descriptor); }).ToList(),
                config.UserVerification.ToEnum<UserVerificationRequirement>(),
                null
            );

            // Throws WelvaliaException with the library's message when the status is not "ok", so
            // nothing is stored for a failed request.
            CheckResponse(assertionOptions);

            // The request gets a fresh random identifier, which becomes the key for the stored
            // options.
            var request = new AssertionRequest(assertionOptions);

            // Stored before returning so that MakeAssertion can find the options by that
            // identifier; the first lookup removes them.
            _fidoStorage.AddAssertionOptions(request.Id, assertionOptions);

            return request.ToJson();
        }

        public AuthResultWithFidoCounter MakeAssertion(List<FidoCredential> credentials, string origin, string metadataServiceAccessToken, string clientResponse)
        {
            try
            {
                var parsedClientResponse = JsonConvert.DeserializeObject<AssertionResponse>(clientResponse);
                // The options are removed before any verification, so each request id can be
                // answered once; an unknown, already used or expired id throws here.
                var options = _fidoStorage.GetAndInvalidateAssertionOptions(parsedClientResponse.RequestId);

                var rawResponse = AuthenticatorAssertionResponse.Parse(parsedClientResponse.AuthenticatorAssertionRawResponse);
                var responseOrigin = rawResponse.Origin;
                // The origin in the client data must match the caller's origin exactly, with an
                // ordinal, case-sensitive comparison.
                if (!string.Equals(origin, responseOrigin))
                {
                    throw new WELVALIAFidoOriginNotUsableException();
                }

                // Built from the response origin, which equals the requested origin at this point.
                Fido2 fido2 = ReinitialiseFidoLib(responseOrigin, metadataServiceAccessToken);
                // Picks the first supplied credential whose descriptor id equals the id in the
                // response; if none matches, credentialToUse is null and the Import call below
                // throws.
                FidoCredential credentialToUse = credentials
                    .Where((c) => { return c.Descriptor.Id.SequenceEqual(parsedClientResponse.AuthenticatorAssertionRawResponse.Id); })
                    .FirstOrDefault();

                var storedCredentialToUse = StoredCredentialHelper.Import(credentialToUse);

                // Callback for the library that returns true only when exactly one supplied
                // credential has both the given user handle and the given credential id.
                IsUserHandleOwnerOfCredentialIdAsync handleParams = async (args) =>
                {
                    return await System.Threading.Tasks.Task.Run(() =>
                        credentials.Where((c) =>
                            c.UserHandle.SequenceEqual(args.UserHandle) && c.Descriptor.Id.SequenceEqual(args.CredentialId)
                        ).Count() == 1
                    );
                };

                // .Result blocks until verification completes, and any failure inside the task
                // arrives wrapped in an AggregateException.
                var result = fido2.MakeAssertionAsync(
                    parsedClientResponse.AuthenticatorAssertionRawResponse,
                    options,
                    storedCredentialToUse.PublicKey,
                    storedCredentialToUse.SignatureCounter,
                    handleParams,
                    null
                    ).Result;

                Logger.Trace("Result: {0}", result.Status);

                if (result.Status == "ok")
                {
                    // Success carries the counter reported by the library and the descriptor id of
                    // the credential that was used.
                    return new AuthResultWithFidoCounter(
                        true,
                        new UsedFido
                        {
                            SignatureCounter = result.Counter,
                            DescriptorId = credentialToUse.Descriptor.Id
                        }
                    );
                }
                else
                {
                    return new AuthResultWithFidoCounter(false, null);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it unchanged, keeping its original stack trace.
                Logger.Error(ex, "FIDO2 MakeAssertion exception");
                throw;
            }
        }

        private string ExtractEfectiveDomain(string origin)
        {
            Uri uri = new Uri(origin);

            return uri.Host;
        }

        private Fido2 ReinitialiseFidoLib(string origin, string metadataServiceAccessToken)
        {
            string serverDomain = ExtractEfectiveDomain(origin);
            // Rebuilds when nothing is cached or when the origin or token differs from the values
            // recorded at the last build; string.Compare treats two nulls as equal.
            if (_fido2Lib == null || string.Compare(origin, _origin) != 0 || string.Compare(metadataServiceAccessToken, _metadataServiceAccessToken) != 0)
            {
                if (_fido2Lib == null)
                {
                    Logger.Trace("Loading Fido2Lib");
                }
                else if (string.Compare(origin, _origin) != 0)
                {
                    Logger.Trace("Reloading Fido2Lib after origin change");
                }
                else if (string.Compare(metadataServiceAccessToken, _metadataServiceAccessToken) != 0)
                {
                    Logger.Trace("Reloading Fido2Lib after metadataServiceAccessToken change");
                }

                _origin = origin;
                _metadataServiceAccessToken = metadataServiceAccessToken;

                // Domain and origin are lowercased for the library, and the metadata service is
                // set only when a token is given.
                _fido2Lib = new Fido2(new Fido2.Configuration()
                {
                    ServerDomain = serverDomain.ToLowerInvariant(),
                    ServerName = "SOLVEREN Secure Authentication",
                    Origin = origin.ToLowerInvariant(),
                    MetadataService = _metadataServiceAccessToken == null ? null : MDSMetadata.Instance(_metadataServiceAccessToken, WELVALIAConstants.LocalDataFolderLocation),
                });
            }

            return _fido2Lib;
        }

        private static void CheckResponse(Fido2ResponseBase response)
        {
            if (response.Status != "ok")
            {
                Logger.Error("Invalid response status: {0}", response.Status);
                throw new WelvaliaException(response.ErrorMessage);
            }
        }
    }
}
