/*
 * Runs the server side of FIDO2 registration and login against a user state object. Registration
 * takes two calls: MakeCredentialOptions builds creation options for the origin configured for a
 * component and computer, stores them in memory under a random request id and returns JSON;
 * MakeCredential takes the client's reply, looks up those options by the echoed id, verifies the
 * attestation and appends the credential to the user. Login follows the same pattern with
 * AssertionOptions and MakeAssertion. One library instance per origin is cached in a lock-guarded
 * dictionary.
 */
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Collections;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using WELVALIA.Core;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Fido2NetLib;
using Fido2NetLib.Development;
using Fido2NetLib.Objects;
using NLog;
using WELVALIA.Core.SettingsAccess;
using Newtonsoft.Json;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Core.Users.Security;
using WELVALIA.Constants;
using WELVALIA.CredentialProvider.Fido;

namespace Core.Fido
{
	public class FidoManagement : IFido
	{
		/// <summary>
		/// Cache of library instances keyed by the origin string exactly as passed in; it is read
		/// and written only inside the lock on _lockLibs.
		/// </summary>
		private Dictionary<string, Fido2> _fido2Libs;
        private IFidoStorage _fidoStorage;
        private IStorageProvider _storageProvider;
        private readonly IComponentSettingsService _componentSettingsService;
        private readonly object _lockLibs = new object();
        /// <summary>
        /// These three fields are static, so they are shared by every instance, and each
        /// constructor call overwrites them.
        /// </summary>
        private static string _fidoOrigin;
        private static string _fidoEffectiveDomain;
        /// <summary>
        /// When non-null, each new library instance gets a metadata service built from this token
        /// and the local data folder; when null, no metadata service is configured.
        /// </summary>
        private static string _metadataServiceAccessToken;
        /// <summary>
        /// The option-building methods throw the origin-specific message, while MakeCredential
        /// throws the shorter one for the same condition.
        /// </summary>
        private const string _singleCredentialsMsg = "The user is already registered for FIDO authentication.";
        private const string _singleCredentialsOnOriginMsg = "The user is already registered for FIDO authentication on this origin.";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both runtime probes run before any state is set, and a failure in either one becomes a
        /// not-supported exception. origin and effectiveDomain must be non-null, because they are
        /// trimmed and lowercased below.
        /// </summary>
        public FidoManagement(IStorageProvider storageProvider, IComponentSettingsService componentSettingsService, string origin, string effectiveDomain, string metadataServiceAccessToken)
		{
            try
            {
                CheckNet47();
                Logger.Trace(".NET 4.7.2 detection successful");
            }
            catch (Exception e)
            {
                Logger.Trace(e, ".NET 4.7.2 detection failed");
                throw new WelvaliaFidoNotSupportedException();
            }
            try
            {
                CheckNetStandard();
                Logger.Trace(".NET standard detection successful");
            }
            catch (Exception e)
            {
                Logger.Trace(e, ".NET standard detection failed");
                throw new WelvaliaFidoNotSupportedException();
            }

            _fidoStorage = new InMemoryFidoStorage();
            _storageProvider = storageProvider;
            _componentSettingsService = componentSettingsService;

            _fidoOrigin = origin.EndsWith("/") ? origin.Substring(0, origin.Length - 1) : origin;
            _fidoEffectiveDomain = effectiveDomain;
            _metadataServiceAccessToken = metadataServiceAccessToken;
            _fido2Libs = new Dictionary<string, Fido2>();

            Logger.Info("FIDO2 configuration: ServerDomain: {0}, ServerName: {1}, Origin: {2}", _fidoEffectiveDomain.ToLowerInvariant(), "SOLVEREN Secure Authentication", _fidoOrigin.ToLowerInvariant());
        }

        /// <summary>
        /// NoInlining keeps each probe in its own method, so a type or member that cannot be loaded
        /// fails at the call inside the constructor's try block, not when the constructor itself is
        /// compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckNet47()
        {
            // Creating a 512-bit key through DSA.Create(int) is the API whose presence the
            // constructor logs as .NET 4.7.2 support.
            using (var dsa = DSA.Create(512))
            {
                Logger.Trace("Detection test value: {0}", dsa.KeySize);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckNetStandard()
        {
            // Only needs the Memory<byte> type to load; a default Memory has length 0.
            var memory = new Memory<byte>();
            Logger.Trace("Detection test value: {0}", memory.Length);
        }

        private string ExtractEfectiveDomain(string origin)
		{
			Uri originUrl = new Uri(origin);
			return originUrl.Host;
		}

		/// <summary>
		/// Creates a library instance on the first call for an origin and returns the cached one
		/// afterwards. The key is the raw origin, so values differing only in case produce separate
		/// entries, although the configuration itself receives lowercased domain and origin.
		/// </summary>
		private Fido2 ReinitialiseFidoLib(string origin)
		{
			string effectiveDomain = ExtractEfectiveDomain(origin);

			// Lookup and insertion share one lock, so concurrent first requests for the same
			// origin end up with a single instance.
			lock (_lockLibs)
			{
				if (!_fido2Libs.TryGetValue(origin, out Fido2 fido2))
				{
					fido2 = new Fido2(new Fido2.Configuration()
                    { 
                        ServerDomain = effectiveDomain.ToLowerInvariant(),
                        ServerName = "SOLVEREN Secure Authentication",
                        Origin = origin.ToLowerInvariant(),
                        MetadataService = _metadataServiceAccessToken != null ?  MDSMetadata.Instance(_metadataServiceAccessToken, WELVALIAConstants.LocalDataFolderLocation) : null
                    });
					_fido2Libs[origin] = fido2;
				}
				return fido2;
			}
		}

		/// <summary>
		/// Returns the JSON of a CredentialRequest whose id the client must send back with its
		/// attestation. Any exception is logged and rethrown unchanged.
		/// </summary>
		public string MakeCredentialOptions(WELVALIAUserState user, string displayName, string componentType, string computerKey)
		{
            try
            {
                // The origin comes from component settings; a null or empty value is logged and
                // rejected.
                string origin = _componentSettingsService.GetFidoOrigin_OrNull(componentType, computerKey);
                if (string.IsNullOrEmpty(origin))
                {
                    Logger.Error("FIDO origin not specified for component / computerKey {0} / {1}", componentType, computerKey);
                    throw WELVALIAFidoOriginNotSpecifiedException.Construct();
                }

                var fido2 = ReinitialiseFidoLib(origin);
                var users = _storageProvider.Get().userStorage;

                // Allows only one credential per origin: if any stored credential has exactly this
                // origin string, no options are issued.
                if (user.Credentials.FIDO.HasValue && user.Credentials.FIDO.Value.Credentials.FindAll(c => c.Origin.Equals(origin)).Count > 0)
                {
                    throw new WelvaliaException(_singleCredentialsOnOriginMsg);
                }
                // The user handle is a new random 32-byte id on every call and is not derived from
                // the account. Without a display name, it defaults to the username followed by the
                // realm name in parentheses, for example "jdoe (Sales)".
                var u = new Fido2NetLib.User
                {
                    DisplayName = displayName ?? (user.AD.Username + " (" + _storageProvider.Get().realmStorage.LoadRealm(user.Realm, false).Name + ")"),
                    Name = user.AD.Username,
                    Id = IdentifierHelper.NewId()
                };
                // Existing credentials from every origin, not only this one, are passed to the
                // library as the user's existing keys.
                var existingKeys = user.Credentials.FIDO.HasValue ? user.Credentials.FIDO.Value.Credentials.ConvertAll(c => 
                    StoredCredentialHelper.ImportPK(c.Descriptor)).ToList() : 
                    new List<PublicKeyCredentialDescriptor>();

                // FIDO settings are read from the core settings store, and their string values are
                // converted to the library's enum types.
                var fidoSettings = new CoreSettingsAccess(_storageProvider.Get().settingsProvider).GetFIDO(null);
                var authenticatorSelection = new AuthenticatorSelection
                {
                    RequireResidentKey = fidoSettings.RequireResidentKey,
                    UserVerification = fidoSettings.UserVerification.ToEnum<UserVerificationRequirement>(true)
                };

                // Attachment is set only when configured; otherwise the library's default applies.
                if (!string.IsNullOrEmpty(fidoSettings.AuthenticatorAttachment))
                {
                    authenticatorSelection.AuthenticatorAttachment = fidoSettings.AuthenticatorAttachment.ToEnum<AuthenticatorAttachment>(true);
                }

                // create options
                var options = fido2.RequestNewCredential
                (
                    u, existingKeys, 
                    authenticatorSelection,
                    fidoSettings.Attestation.ToEnum<AttestationConveyancePreference>(true)
                );

                // A status other than "ok" becomes an exception carrying the library's error
                // message.
                CheckResponse(options);

                var credentialRequest = new CredentialRequest(options);
                // Options are stored under the request id so that MakeCredential can recover them;
                // the id travels base64url-encoded in the returned JSON.
                _fidoStorage.AddCredentialOptions(credentialRequest.Id, options);

                return credentialRequest.ToJson();
            }
            catch (Exception e)
            {
                Logger.Error(e, "FIDO2 MakeCredentialOptions exception");
                throw;
            }
        }

		/// <summary>
		/// Completes registration. Nothing is returned, and the new credential is recorded only in
		/// the passed user object.
		/// </summary>
		public void MakeCredential(WELVALIAUserState user, string attestationResponse)
		{
            try
            {
                var credentialRequest = JsonConvert.DeserializeObject<CredentialResponse>(attestationResponse);
                // The options are retrieved by the echoed request id before any verification takes
                // place.
                var options = _fidoStorage.GetAndInvalidateCredentialOptions(credentialRequest.RequestId);

                // The origin is read from the client data inside the response rather than from
                // settings, and it must equal the Url of some configured origin exactly.
                var parsedResponse = AuthenticatorAttestationResponse.Parse(credentialRequest.AuthenticatorAttestationRawResponse);
                var origin = parsedResponse.Origin;
                
                if (!_componentSettingsService.GetAllOrigins().Any(o => o.Url == origin))
                {
                    throw new WELVALIAFidoOriginNotUsableException();
                }

                var fido2 = ReinitialiseFidoLib(origin);

                // Repeats the one-credential-per-origin rule at completion time.
                if (user.Credentials.FIDO.HasValue && user.Credentials.FIDO.Value.Credentials.FindAll(c => c.Origin.Equals(origin)).Count > 0)
                {
                    throw new WelvaliaException(_singleCredentialsMsg);
                }

                // Create callback so that lib can verify credential id is unique to this user
                IsCredentialIdUniqueToUserAsyncDelegate callback = async (args) =>
                {
                    return await Task.Run(() =>
                    {
                        var cred = (user.Credentials.FIDO.HasValue) ? 
                            user.Credentials.FIDO.Value.Credentials
                                .Where(c => c.Descriptor.Id.SequenceEqual(args.CredentialId)).Count() :
                            0;
                        return cred < 1;
                    });
                };

                // Verify and make the credentials
                var success = fido2.MakeNewCredentialAsync(credentialRequest.AuthenticatorAttestationRawResponse, options, callback).Result;

                CheckResponse(success);

                // Store the credentials
                var fidoCredential = StoredCredentialHelper.Export(new StoredCredential
                {
                    UserId = options.User.Id,
                    Descriptor = new PublicKeyCredentialDescriptor(success.Result.CredentialId),
                    PublicKey = success.Result.PublicKey,
                    UserHandle = success.Result.User.Id,
                    SignatureCounter = success.Result.Counter
                }, origin);

                // Appends to an existing FIDO record, or creates one whose user id is this
                // registration's id; later registrations keep the first record's user id.
                if (user.Credentials.FIDO.HasValue)
                {
                    user.Credentials.FIDO.Value.Credentials.Add(fidoCredential);
                }
                else
                {
                    user.Credentials.FIDO = Option.Create(new FidoSecurityCredential(options.User.Id, new List<FidoCredential> { fidoCredential }));
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "FIDO2 MakeCredential exception");
                throw;
            }
        }

		/// <summary>
		/// Login counterpart of MakeCredentialOptions: only credentials registered on the
		/// configured origin are offered, and the list is empty when there are none.
		/// </summary>
		public string AssertionOptions(WELVALIAUserState user, string componentType, string computerKey)
		{
            try
            {
                string origin = _componentSettingsService.GetFidoOrigin_OrNull(componentType, computerKey);
                if (string.IsNullOrEmpty(origin))
                {
                    Logger.Error("FIDO origin not specified for component / computerKey {0} / {1}", componentType, computerKey);
                    throw WELVALIAFidoOriginNotSpecifiedException.Construct();
                }

                var fido2 = ReinitialiseFidoLib(origin);


                var existingCredential = user.Credentials.FIDO.HasValue ? user.Credentials.FIDO.Value.Credentials.FindAll(c => c.Origin.Equals(origin)).ConvertAll(c => 
                    StoredCredentialHelper.ImportPK(c.Descriptor)).ToList() : 
                    new List<PublicKeyCredentialDescriptor>();

                var fidoSettings = new CoreSettingsAccess(_storageProvider.Get().settingsProvider).GetFIDO(null);
                var options = fido2.GetAssertionOptions
                (
                    existingCredential,
                    fidoSettings.UserVerification.ToEnum<UserVerificationRequirement>(true)
                );

                CheckResponse(options);

                var assertionRequest = new AssertionRequest(options);
                // Stored under the request id so that MakeAssertion can recover these exact
                // options.
                _fidoStorage.AddAssertionOptions(assertionRequest.Id, options);

                return assertionRequest.ToJson();
            }
            catch (Exception e)
            {
                Logger.Error(e, "FIDO2 AssertionOptions exception");
                throw;
            }
        }

		/// <summary>
		/// Verifies a login reply. It returns an unauthenticated result rather than throwing when
		/// no matching credential exists, when an offline record already has the new counter, or
		/// when the status is not "ok". On success it returns a rebuilt credential set with the
		/// updated counter. offlineFido may be null or empty.
		/// </summary>
		public AuthResultWithCredentials MakeAssertion(WELVALIAUserState user, string clientResponse, List<FidoCredential> offlineFido)
		{
            try
            {
                var parsedClientResponse = JsonConvert.DeserializeObject<AssertionResponse>(clientResponse);

                var options = _fidoStorage.GetAndInvalidateAssertionOptions(parsedClientResponse.RequestId);

                var parsedResponse = AuthenticatorAssertionResponse.Parse(parsedClientResponse.AuthenticatorAssertionRawResponse);
                var origin = parsedResponse.Origin;
                
                // Same exact-match rule on the client-reported origin as in MakeCredential.
                if (!_componentSettingsService.GetAllOrigins().Any(o => o.Url == origin))
                {
                    throw new WELVALIAFidoOriginNotUsableException();
                }

                var fido2 = ReinitialiseFidoLib(origin);

                // The stored credential must match both the response's origin and its raw
                // credential id.
                var storedCredential = !user.Credentials.FIDO.HasValue ? null : user.Credentials.FIDO.Value.Credentials.Where(c => c.Origin.Equals(origin) &&
                    c.Descriptor.Id.SequenceEqual(parsedClientResponse.AuthenticatorAssertionRawResponse.Id)).FirstOrDefault();
                if (storedCredential == null)
                {
                    return new AuthResultWithCredentials(
                        new AuthResult() { Authenticated = false },
                        user.Credentials,
                        user.EnabledCredentials);
                }
                var usedCredential = StoredCredentialHelper.Import(storedCredential);

                // Create callback to check if userhandle owns the credentialId
                IsUserHandleOwnerOfCredentialIdAsync callback = async (args) =>
                {
                    return await Task.Run(() =>
                    {
                        return (user.Credentials.FIDO.HasValue) ?
                            user.Credentials.FIDO.Value.Credentials
                                .Where(c => c.UserHandle.SequenceEqual(args.UserHandle) &&
                                c.Descriptor.Id.SequenceEqual(args.CredentialId))
                                .Count() == 1 :
                                false;
                    });
                };

                // The stored public key and the last known counter are handed to the library
                // together with the original options.
                var result = fido2.MakeAssertionAsync(
                    parsedClientResponse.AuthenticatorAssertionRawResponse, 
                    options, 
                    usedCredential.PublicKey, 
                    usedCredential.SignatureCounter, 
                    callback).Result;


                // these extra checks are related to offline access, so fetch all data again,
                // because some offline authentication may happened /while we where waiting for FIDO/
                if (offlineFido != null && offlineFido.Count > 0)
                {
                    // Rejects the login when an offline record for the same credential and origin
                    // already has a counter at least equal to the new one: offline 12 with
                    // returned 12 fails, while offline 11 with returned 12 passes.
                    foreach (var c in offlineFido)
                    {
                        if (c.Descriptor.Id.SequenceEqual(storedCredential.Descriptor.Id) && c.Origin.Equals(origin) && c.SignatureCounter >= result.Counter)
                        {
                            return new AuthResultWithCredentials(
                                new AuthResult() { Authenticated = false },
                                user.Credentials,
                                user.EnabledCredentials);
                        }
                    }
                }

                // The counter is written to the imported copy, which goes back into a credential
                // list only on success.
                usedCredential.SignatureCounter = result.Counter;

                Logger.Trace("Result: {0}", result.Status);

                // The status is compared as the literal "ok", the same test that CheckResponse
                // uses.
                if (result.Status == "ok")
                {
                    // Builds a new FIDO record instead of editing the user's list: the used
                    // credential is replaced by its updated export under this origin, and all
                    // others are copied as they are.
                    var credential = FidoSecurityCredential.Create(user.Credentials.FIDO.Value.UserId);
                    foreach (var c in user.Credentials.FIDO.Value.Credentials)
                    {
                        if (c.Descriptor.Id.SequenceEqual(storedCredential.Descriptor.Id))
                        {
                            credential.Credentials.Add(StoredCredentialHelper.Export(usedCredential, origin));
                        }
                        else
                        {
                            credential.Credentials.Add(c);
                        }
                    }

                    // Every other credential kind is carried over from the user unchanged; only
                    // the FIDO part is new.
                    var c2 = new Credentials(user.Credentials.SmsOtp, user.Credentials.SoftToken,
                        user.Credentials.HardToken, user.Credentials.Mrk, user.Credentials.Push,
                        Option.Create(credential));

                    return new AuthResultWithCredentials(
                        new AuthResult() { Authenticated = true },
                        c2,
                        user.EnabledCredentials,
                        Audit2FaTypes.Fido);
                }

                return new AuthResultWithCredentials(
                    new AuthResult() { Authenticated = false },
                    user.Credentials,
                    user.EnabledCredentials);
            }
            catch (Exception e)
            {
                Logger.Error(e, "FIDO2 MakeAssertion exception");
                throw;
            }
        }

        /// <summary>
        /// Empties the credential list but keeps the FIDO record and its user id; it does nothing
        /// when there is no record.
        /// </summary>
        public void RemoveAllCredential(WELVALIAUserState user)
        {
            if (user.Credentials.FIDO.HasValue && user.Credentials.FIDO.Value.Credentials.Count > 0)
            {
                user.Credentials.FIDO.Value.Credentials.Clear();
            }
        }

		/// <summary>
		/// Shared by the option builders and MakeCredential, so a library failure reaches the
		/// caller as an exception carrying the library's own error message.
		/// </summary>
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
