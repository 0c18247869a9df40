using Pelvefen.Iam;
using Pelvefen.Licensing;
using WELVALIA.Core.Licensing.Interfaces;
using Google.Protobuf.Collections;
using Grpc.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Edf = Zalsarel;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Holds the identity, permission state and channel for one product and serializes every public
    /// operation on _licOperationLockObj. Private helpers come in pairs: a wrapper that adds
    /// session-expiry handling, and an _Internal method that builds the request, sends it through
    /// WithRpcExceptionHandling and writes the results back into _licenseIdentity or
    /// _licensePermissions.
    /// </summary>
    public class LicenseHandler : ILicenseHandler, IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Common result shape for every internal call: Error holds a readable message and
        /// NotAuthorized tells the expiry wrapper whether a fresh session should be tried. Success
        /// or failure is carried by the Type property of each subclass.
        /// </summary>
        private abstract class LicensingResponseBase
        {
            public LicensingResponseBase()
            { }

            /// <summary>
            /// Builds an error result straight from a failed gRPC call, so WithRpcExceptionHandling
            /// can produce one without knowing which call failed. NotAuthorized is derived from the
            /// status code by RpcStatusUtils, and the message combines the status text with any
            /// structured details in the trailers.
            /// </summary>
            public LicensingResponseBase(RpcException e)
            {
                NotAuthorized = RpcStatusUtils.NotAuthorized(e.Status);
                var errorDetails = Ecp3TrailerError(e.Trailers);
                string details = ErrorDetailsStr(errorDetails);
                // ErrorDetailsStr returns an empty string when there are no details, leaving just
                // the status text; otherwise its text begins with a space and is appended
                // directly, e.g. status text followed by " Not satisfied validation rules: a, b.".
                Error = $"{RpcStatusUtils.Error(e.Status)}{(!string.IsNullOrEmpty(details) ? details : "")}";
            }

            public string Error { get; set; }
            public bool NotAuthorized { get; set; }
        }

        /// <summary>
        /// Base for every response that WithExpiredSessionTokenHandling can return; that wrapper
        /// needs a parameterless constructor to build a Success or Error result of the caller's
        /// type itself.
        /// </summary>
        private abstract class ExpirableResponseBase: LicensingResponseBase
        {
            /// <summary>
            /// Success is 0, so a response made with the parameterless constructor starts as
            /// Success unless Type is set; only the RpcException constructor switches it to Error.
            /// </summary>
            public enum Types { Success = 0, Error = 1 }

            public ExpirableResponseBase () : base () 
            { }

            public ExpirableResponseBase(RpcException e): base (e)
            {
                Type = Types.Error;
            }
            
            public Types Type { get; set; }
        }

        /// <summary>
        /// Result of an identity verification. It derives from LicensingResponseBase rather than
        /// ExpirableResponseBase, so it can pass through WithRpcExceptionHandling but never through
        /// the expiry wrapper; verification itself is what renews sessions.
        /// </summary>
        private class VerifyResponse : LicensingResponseBase
        {
            /// <summary>
            /// Success is the first member, so a default-constructed VerifyResponse reads as
            /// Success; ReactivationNeeded and RegistrationNeeded come from ProcessVerifyResponse
            /// when the server asks for an action.
            /// </summary>
            public enum Types { Success, RegistrationNeeded, ReactivationNeeded, Error }

            public VerifyResponse()
                : base()
            { }

            public VerifyResponse(RpcException e)
                : base(e)
            {
                Type = Types.Error;
            }

            public Types Type { get; set; }
            /// <summary>
            /// Filled only for RegistrationNeeded, from the server's registration attribute
            /// definitions; Activate_LicenseKey_Internal turns them into RegistrationAttribute
            /// objects for the caller.
            /// </summary>
            public List<RegAttrDefinition> RegistrationAttributes { get; set; }
        }

        private class IssueNewIdentityResponse : ExpirableResponseBase
        {
            public IssueNewIdentityResponse()
                : base()
            { }

            /// <summary>
            /// Each error-capable subclass keeps a public constructor that takes an RpcException,
            /// because WithRpcExceptionHandling creates its error result through
            /// Activator.CreateInstance with that exception as the only argument.
            /// </summary>
            public IssueNewIdentityResponse(RpcException e)
                : base(e)
            { }
        }

        private class GetLicensesResponse : ExpirableResponseBase
        {
            public GetLicensesResponse()
                : base()
            { }

            public GetLicensesResponse(RpcException e)
                : base(e)
            { }

            /// <summary>
            /// Pools the assigner may activate from, copied out of the server's repeated field into
            /// a List so callers can index and count them.
            /// </summary>
            public List<Edf.Licensing.LicensePool> LicensePools { get; set; }
        }

        private class CreateAssignerResponse : ExpirableResponseBase
        {
            public CreateAssignerResponse()
                : base()
            { }

            public CreateAssignerResponse(RpcException e)
                : base(e)
            { }
        }

        private class ReassignResponse : ExpirableResponseBase
        {
            public ReassignResponse()
                : base()
            { }

            public ReassignResponse(RpcException e)
                : base(e)
            { }
        }

        private class CreateProductInstanceResponse : ExpirableResponseBase
        {
            public CreateProductInstanceResponse()
                : base()
            { }

            public CreateProductInstanceResponse(RpcException e)
                : base(e)
            { }
        }

        private class DeleteProductInstanceResponse : ExpirableResponseBase
        {
            public DeleteProductInstanceResponse()
                : base()
            { }

            public DeleteProductInstanceResponse(RpcException e)
                : base(e)
            { }
        }

        private class GetPermissionsResponse : ExpirableResponseBase
        {
            /// <summary>
            /// Raw permission states as returned by the server; the processed form is written into
            /// _licensePermissions before this response is built.
            /// </summary>
            public Edf.Licensing.PermissionsStates Permissions;
            public GetPermissionsResponse()
                : base()
            { }

            public GetPermissionsResponse(RpcException e)
                : base(e)
            { }
        }

        private class GetProductInstanceLicenseResponse : ExpirableResponseBase
        {
            public GetProductInstanceLicenseResponse()
                : base()
            { }

            public GetProductInstanceLicenseResponse(RpcException e)
                : base(e)
            { }

            /// <summary>
            /// Nullable because ECP3Time.ToDateTime may yield no date for the server's expiration
            /// value.
            /// </summary>
            public DateTime? ExpiryDate { get; set; }
            /// <summary>
            /// True when the instance draws units from a license pool, in which case Id is the pool
            /// id; otherwise Id is a single license id.
            /// </summary>
            public bool IsLicPool { get; set; }
            public string Id { get; set; }
            /// <summary>
            /// All licenses of the pool when IsLicPool is true, otherwise a one-element list
            /// holding the instance's single license.
            /// </summary>
            public List<Edf.Licensing.License> Licenses { get; set; }
        }

        private class ConsumptionResponse : ExpirableResponseBase
        {
            public ConsumptionResponse()
                : base()
            { }

            public ConsumptionResponse(RpcException e)
                : base(e)
            { }

            /// <summary>
            /// Unit counters after the consume or release; in offline mode they come from the local
            /// resource, online from the server's Units message.
            /// </summary>
            public uint Consumed { get; set; }
            public uint Free { get; set; }
            public uint Total { get; set; }
            public uint Offline { get; set; }
        }

        private class UpdateProductInstanceResponse : ExpirableResponseBase
        {
            public UpdateProductInstanceResponse()
                : base()
            { }

            public UpdateProductInstanceResponse(RpcException e) : base(e)
            { }
        }

        private class CreateSessionResponse : ExpirableResponseBase
        {
            public CreateSessionResponse()
                : base()
            { }

            public CreateSessionResponse(RpcException e)
                : base(e)
            { }

            /// <summary>
            /// The identity service's verification result that arrived together with the new
            /// session; CreateSessionAndVerify_Internal hands it to ProcessVerifyResponse.
            /// </summary>
            public Pelvefen.Iam.VerifyResponse VerifyResponse { get; set; }
        }

        /// <summary>
        /// Cached channel; null means none has been opened yet or CloseChannel has shut it down,
        /// and the Channel property then opens a new one.
        /// </summary>
        private Channel _channel;
        /// <summary>
        /// Built once and never reset, so later channels reuse the same credentials; a change to
        /// the certificate path takes effect only in a new handler.
        /// </summary>
        private SslCredentials _channelCredentials;
        /// <summary>
        /// Also built once and kept across channel restarts, since the user agent depends only on
        /// product info fixed at construction.
        /// </summary>
        private ChannelOption[] _channelOptions;

        /// <summary>
        /// Service clients are bound to the channel they were created with, so CloseChannel nulls
        /// all four together with the channel and the next access rebuilds them.
        /// </summary>
        private IdentityVerifier.IdentityVerifierClient _identityVerifierClient;
        private Assigners.AssignersClient _assignersClient;
        private ProductInstances.ProductInstancesClient _productInstancesClient;
        private Pelvefen.Licensing.Licensing.LicensingClient _licensingClient;

        /// <summary>
        /// Per-product permission and unit-counter state for the primary and secondary slots,
        /// updated from server responses or from an offline file.
        /// </summary>
        private LicensePermissions _licensePermissions;
        /// <summary>
        /// All identity data for the assigner and both product instances plus the optional offline
        /// file; SetLicenseIdentity may replace this object when no identity is held yet.
        /// </summary>
        private LicenseIdentity _licenseIdentity;
        private IProductLicInfo _productLicInfo;
        private IECPInfo _ecpInfo;
        private IUnitsInfo _unitInfo;

        private SensitiveDataLoggingHelper _sensitiveDataLoggingHelper;

        /// <summary>
        /// Attribute definitions from the last RegistrationNeeded answer;
        /// ValidateRegistrationAttributes refuses to run without them and they are dropped after a
        /// successful registration.
        /// </summary>
        private List<RegistrationAttribute> _registrationAttributeProtos;
        /// <summary>
        /// Pool and license lookup built by Activate_Account_PhaseOne and read by
        /// Activate_Account_PhaseTwo to learn the selected id's kind, unit type and source; reset
        /// to null after a successful phase two.
        /// </summary>
        private Dictionary<string, LicensePoolInfo> _licensePoolsInfo;

        /// <summary>
        /// Overusage functions from the last offline activation: each maps a total unit count to
        /// the extra units allowed beyond it, and null disables the offline limit entirely.
        /// </summary>
        private Func<uint, uint> _overusageFactorComputeFuncPrimary;
        private Func<uint, uint> _overusageFactorComputeFuncSecondary;

        /// <summary>
        /// Computed on first use and cached; with a non-empty certificate path the file's whole
        /// text is passed to SslCredentials as root certificates, otherwise the gRPC default roots
        /// are used.
        /// </summary>
        private SslCredentials Ecp3ChannelCredentials(string ecp3CertPath) => 
            _channelCredentials ?? (_channelCredentials = (!string.IsNullOrEmpty(ecp3CertPath) ? new SslCredentials(File.ReadAllText(_ecpInfo.ECP3CertPath)) : new SslCredentials()));

        /// <summary>
        /// One option setting the primary user agent to "ApplicationId/Version" from the product
        /// info, e.g. "app/1.2" when those properties hold "app" and "1.2".
        /// </summary>
        private ChannelOption[] Ecp3ChannelOptions =>
            _channelOptions ?? (_channelOptions = new[]{new ChannelOption("grpc.primary_user_agent", _productLicInfo.ApplicationId + "/" + _productLicInfo.Version)});

        /// <summary>
        /// Opened lazily against the configured address and port with the cached credentials and
        /// options; every client property goes through here, so the first remote call of an
        /// operation opens the channel.
        /// </summary>
        private Channel Channel => _channel
            ?? (_channel = new Channel(_ecpInfo.ECP3Address, _ecpInfo.ECP3Port, Ecp3ChannelCredentials(_ecpInfo.ECP3CertPath), Ecp3ChannelOptions));

        /// <summary>
        /// Shuts the channel down and forgets all clients so nothing keeps using a closed channel;
        /// calling it with no channel open does nothing, which lets nested WithChannelClosing calls
        /// close twice without harm.
        /// </summary>
        private void CloseChannel()
        {
            if (_channel != null)
            {
                // Blocks until gRPC has finished shutting down, so the next operation cannot
                // overlap the shutdown of the previous channel.
                _channel.ShutdownAsync().Wait();
                _channel = null;

                _identityVerifierClient = null;
                _assignersClient = null;
                _productInstancesClient = null;
                _licensingClient = null;
            }
        }

        /// <summary>
        /// Each client property creates its client on first use over the current Channel and caches
        /// it until CloseChannel.
        /// </summary>
        private IdentityVerifier.IdentityVerifierClient IdentityVerifierClient => _identityVerifierClient
            ?? (_identityVerifierClient = new IdentityVerifier.IdentityVerifierClient(Channel));

        private Assigners.AssignersClient AssignersClient => _assignersClient
            ?? (_assignersClient = new Assigners.AssignersClient(Channel));

        private ProductInstances.ProductInstancesClient ProductInstancesClient => _productInstancesClient
            ?? (_productInstancesClient = new ProductInstances.ProductInstancesClient(Channel));

        private Pelvefen.Licensing.Licensing.LicensingClient LicensingClient => _licensingClient
            ?? (_licensingClient = new Pelvefen.Licensing.Licensing.LicensingClient(Channel));

        private string _traceId;
        /// <summary>
        /// Write-once trace id sent with every request header and reported in LicenseInfo.
        /// </summary>
        public string TraceID
        {
            private get
            {
                // An unset id yields an empty string with a warning instead of null, so header
                // building and LicenseInfo still work before a trace id is assigned.
                if (_traceId == null)
                {
                    Logger.Warn("Trace ID was not set. Returning empty value.");
                    return "";
                }
                return _traceId;
            }
            set
            {
                // After the first assignment further sets are ignored with a warning, so one
                // handler keeps a single trace id for its lifetime.
                if (_traceId != null)
                {
                    Logger.Warn(@"Trace ID was already set. Skipping.");
                    return;
                }
                _traceId = value;
            }
        }

        /// <summary>
        /// Each remote command gets a fresh GUID string; the same value goes into the request
        /// header and into any error log line, which links a failure to its request.
        /// </summary>
        private static string NewCommandId => Guid.NewGuid().ToString();

        /// <summary>
        /// Headers for calls made without a session token, currently only CreateSession: the trace
        /// id and the command id, both also logged at debug level.
        /// </summary>
        private Metadata Ecp3Metadata(string commandId)
        {
            Metadata headers = new Metadata();
            headers.Add("x-solveren-app-trace-id", TraceID);
            headers.Add("x-solveren-command-id", commandId);

            Logger.Debug($"Metadata entry: x-solveren-app-trace-id: {TraceID}");
            Logger.Debug($"Metadata entry: x-solveren-command-id: {commandId}");

            return headers;
        }

        /// <summary>
        /// Guards identity values that a request needs. Only null is rejected, an empty string
        /// passes; the message uses a short tag such as "PIID", and warningOnly logs instead of
        /// throwing.
        /// </summary>
        private void CheckNotNull_IdentityParam(string identityParam, string identityParamName, bool warningOnly = false)
        {
            if (null == identityParam)
            {
                string details = $"{identityParamName} not available.";
                if (warningOnly)
                {
                    Logger.Warn($"{details}");
                    return;
                }
                Logger.Error($"{details}");
                throw new LicenseException(details);
            }
        }

        /// <summary>
        /// Adds the session token header to the base headers. Enrolled-product calls pick the
        /// primary or secondary product token and dereference primary.Value, so they must pass a
        /// non-null primary; assigner calls ignore primary.
        /// </summary>
        private Metadata Ecp3MetadataFull(string commandId, bool enrolledProduct, bool? primary)
        {
            string identityToken = enrolledProduct ? (primary.Value ? _licenseIdentity.ProductIdentity.SessionToken
                                                                    : _licenseIdentity.Secondary_ProductIdentity.SessionToken)
                                                    : _licenseIdentity.AssignerIdentity.SessionToken;
            // A missing token stops the call with LicenseException before anything is sent; the
            // tag is "PST" for product sessions and "AST" for assigner sessions.
            CheckNotNull_IdentityParam(identityToken, $"{(enrolledProduct ? "P" : "A")}ST", false);

            Metadata headers = Ecp3Metadata(commandId);
            headers.Add(new Metadata.Entry("x-solveren-lic-token", identityToken));
            // The token is logged only through MaskField, so the sanitize function given to the
            // constructor decides what reaches the logs.
            Logger.Debug($"Metadata entry: x-solveren-lic-token: {_sensitiveDataLoggingHelper.MaskField(identityToken)}");
            return headers;
        }

        /// <summary>
        /// Looks for the binary error-status trailer with a case-insensitive key comparison and
        /// parses its bytes as a protobuf ErrorDetails; no such trailer gives null, and bytes that
        /// are not a valid message make the protobuf parser throw.
        /// </summary>
        private static Pelvefen.ErrorDetails Ecp3TrailerError(Metadata trailers)
        {
            var errorEntry = trailers.Where(trailer => string.Compare(trailer.Key, "x-solveren-error-status-bin", StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            var bytes = errorEntry?.ValueBytes;
            return bytes == null ? null : Pelvefen.ErrorDetails.Parser.ParseFrom(bytes);
        }

        /// <summary>
        /// Turns error details into a sentence suffix. Example: validation entries "a" and "b" with
        /// no links give " Not satisfied validation rules: a, b."; every item but the last is
        /// followed by ", " and the last by ".".
        /// </summary>
        private static string ErrorDetailsStr(Pelvefen.ErrorDetails errorDetails)
        {
            StringBuilder details = new StringBuilder();
            if (errorDetails != null)
            {
                if (errorDetails.Validation.Count() > 0)
                {
                    details.Append(" Not satisfied validation rules: ");
                    for (int i = 0; i < errorDetails.Validation.Count(); ++i)
                    {
                        details.Append(errorDetails.Validation[i]);
                        details.Append(i < errorDetails.Validation.Count() - 1 ? ", " : ".");
                    }
                }

                // Empty links are removed before counting, so the separator choice sees only real
                // entries and a details object holding only empty links adds no link sentence at
                // all.
                List<string> kbLinks = errorDetails.KbLink.Where(kbLink => !String.IsNullOrEmpty(kbLink)).ToList<string>();
                if (kbLinks.Count() > 0)
                {
                    details.Append(" For more information, see ");
                    for (int i = 0; i < kbLinks.Count(); ++i)
                    {
                        details.Append(kbLinks[i]);
                        details.Append(i < kbLinks.Count() - 1 ? ", " : ".");
                    }
                }
            }
            return details.ToString();
        }

        /// <summary>
        /// Logs a failed command with its command id. NotAuthorized failures go to Trace rather
        /// than Error, because WithExpiredSessionTokenHandling answers them by opening a new
        /// session and they do not end the operation by themselves.
        /// </summary>
        private static void LogErrorResponse(RpcException e, LicensingResponseBase lre, string commandId)
        {
            var errorDetails = Ecp3TrailerError(e.Trailers);
            var errorLogLevel = LogLevel.Error;
            if (lre.NotAuthorized == true)
            {
                errorLogLevel = LogLevel.Trace;
            }
            // The ErrorDetails id, if present, is appended in parentheses so the log line can be
            // matched with server-side records.
            Logger.Log(errorLogLevel, e, $"Error while executing command with ID '{commandId}': {lre.Error}{(errorDetails != null ? " (" + errorDetails.Id + ")" : "")}");
        }

        /// <summary>
        /// Opens a session with the given authenticators and interprets the verification that came
        /// back. A session failure returns Error with the message prefixed "Create session: " and
        /// keeps NotAuthorized; otherwise ProcessVerifyResponse stores tokens and ids and maps the
        /// result type.
        /// </summary>
        private VerifyResponse CreateSessionAndVerify_Internal(Pelvefen.Iam.VerifyRequest verifyRequest, bool enrolledProduct, bool? primary)
        {
            var createSessionResponse = CreateSession(verifyRequest, enrolledProduct, primary);
            if (createSessionResponse.Type == ExpirableResponseBase.Types.Error)
            {
                return new VerifyResponse
                {
                    Type = VerifyResponse.Types.Error,
                    NotAuthorized = createSessionResponse.NotAuthorized,
                    Error = "Create session: " + createSessionResponse.Error,
                };
            }
            return ProcessVerifyResponse(createSessionResponse.VerifyResponse, enrolledProduct, primary);
        }

        /// <summary>
        /// Verifies a license key as an assigner login (enrolledProduct false, no slot), so the
        /// session token lands in AssignerIdentity for the following GetLicenses and CreateAssigner
        /// calls.
        /// </summary>
        private VerifyResponse Verify_LicenseKey(string licenseKey)
        {
            Logger.Debug($"Verifying - Activation Key");

            var verifyRequest = new Pelvefen.Iam.VerifyRequest
            {
                Authenticators = new Pelvefen.Iam.Authenticators
                {
                    LicenseKey = new Pelvefen.Iam.Authenticators.Types.LicenseKey
                    {
                        LicenseKey_ = licenseKey,
                    },
                },
            };

            return CreateSessionAndVerify_Internal(verifyRequest, false, null);
        }

        /// <summary>
        /// Business-account login with email and password; like the license key path it creates an
        /// assigner session.
        /// </summary>
        private VerifyResponse Verify_BusinessAccount(string email, string password)
        {
            Logger.Debug($"Verifying - Business Account");

            var verifyRequest = new Pelvefen.Iam.VerifyRequest
            {
                Authenticators = new Pelvefen.Iam.Authenticators
                {
                    BusinessUser = new Pelvefen.Iam.Authenticators.Types.BusinessUser
                    {
                        Email = email,
                        Password = password,
                    },
                },
            };

            return CreateSessionAndVerify_Internal(verifyRequest, false, null);
        }

        /// <summary>
        /// Home-user login; same assigner session flow as the business account, with a different
        /// authenticator type.
        /// </summary>
        private VerifyResponse Verify_HomeUser(string email, string password)
        {
            Logger.Debug($"Verifying - Home User");

            var verifyRequest = new Pelvefen.Iam.VerifyRequest
            {
                Authenticators = new Pelvefen.Iam.Authenticators
                {
                    HomeUser = new Pelvefen.Iam.Authenticators.Types.HomeUser
                    {
                        Email = email,
                        Password = password,
                    },
                },
            };

            return CreateSessionAndVerify_Internal(verifyRequest, false, null);
        }

        /// <summary>
        /// Re-authenticates an already created product instance with its stored id and secret,
        /// storing the new session in the chosen slot. Used after CreateProductInstance and by the
        /// expiry wrapper to recover from expired or rejected sessions.
        /// </summary>
        private VerifyResponse Verify_EnrolledProduct(bool primary)
        {
            Logger.Debug($"Verifying - enrolled product (primary={primary})");

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            string productSecret = primary ? _licenseIdentity.ProductIdentity.Secret : _licenseIdentity.Secondary_ProductIdentity.Secret;
            // Both values come from an earlier CreateProductInstance or from SetLicenseIdentity; a
            // null id or secret throws LicenseException before any request.
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);
            CheckNotNull_IdentityParam(productSecret, $"PS", false);

            var verifyRequest = new Pelvefen.Iam.VerifyRequest
            {
                Authenticators = new Pelvefen.Iam.Authenticators
                {
                    EnrolledProductInstance = new Pelvefen.Iam.Authenticators.Types.ProductInstance
                    {
                        Id = productInstanceId,
                        Secret = productSecret,
                    },
                },
            };

            return CreateSessionAndVerify_Internal(verifyRequest, true, primary);
        }

        /// <summary>
        /// Second round of a license key activation that needed registration: validate the user's
        /// values against the stored definitions, create the assigner with them, then verify the
        /// key again to obtain an assigner session.
        /// </summary>
        private VerifyResponse Verify_LicenseKey_WithRegistration(string licenseKey, Dictionary<string, string> regAttributes, string language)
        {
            Logger.Debug($"Verifying - with registration (regAttributes={regAttributes?.Count}, language={language})");

            string details = ValidateRegistrationAttributes(regAttributes);
            // Validation failures return an Error response listing every problem, without
            // contacting the server.
            if (details != null)
            {
                return new VerifyResponse
                {
                    Type = VerifyResponse.Types.Error,
                    Error = details,
                };
            }

            var createAssignerResponse = CreateAssigner(licenseKey, regAttributes, language);
            if (createAssignerResponse.Type == ExpirableResponseBase.Types.Error)
            {
                // NotAuthorized is forced to false so the creation error is reported as a plain
                // failure.
                return new VerifyResponse
                {
                    Type = VerifyResponse.Types.Error,
                    NotAuthorized = false,
                    Error = createAssignerResponse.Error,
                };
            }

            var verifyResponse = Verify_LicenseKey(licenseKey);
            // Definitions are dropped only after the key verifies; after a failure they stay so
            // the caller can correct values and call again.
            if (verifyResponse.Type == VerifyResponse.Types.Success)
            {
                _registrationAttributeProtos = null;
            }
            return verifyResponse;
        }

        /// <summary>
        /// Returns null when every stored definition is satisfied, otherwise one string
        /// concatenating a message per failed rule. Throws LicenseException if no
        /// RegistrationNeeded answer has been stored.
        /// </summary>
        private string ValidateRegistrationAttributes(Dictionary<string, string> regAttributes)
        {
            Logger.Debug($"Validating registration attributes (regAttributes={regAttributes?.Count})");

            if (_registrationAttributeProtos == null)
            {
                Logger.Error($"Missing registration attributes from previous verify.");
                throw new LicenseException($"Missing registration attributes from previous verify.");
            }

            string details = null;
            foreach (var registrationAttributeProto in _registrationAttributeProtos)
            {
                // Every stored key must be present in regAttributes, because the dictionary
                // indexer throws KeyNotFoundException for a missing key; a present but empty value
                // is handled by the rules below.
                string value = regAttributes[registrationAttributeProto.Key];

                // A required attribute fails only on an empty value, so one key can produce both a
                // required and a pattern message only if it is non-empty, which cannot happen; at
                // most one message per key results.
                if (registrationAttributeProto.Required && (value.Length == 0))
                {
                    details += ($"Registration attribute with key {registrationAttributeProto.Key} is required. ");
                }

                // Patterns are checked only on non-empty values, so an optional empty field
                // passes. Regex.IsMatch looks for a match anywhere unless the pattern is anchored:
                // pattern "\d+" accepts "a1".
                if ((value.Length > 0) && !string.IsNullOrEmpty(registrationAttributeProto.Regex))
                {
                    if (!Regex.IsMatch(value, registrationAttributeProto.Regex))
                    {
                        details += ($"Registration attribute with key {registrationAttributeProto.Key} does not match the required pattern '{registrationAttributeProto.Regex}'. ");
                    }
                }
            }
            // Messages are added with +=, each ending in a space; e.g. two failures give "...is
            // required. ...does not match the required pattern 'x'. ".
            return details;
        }

        /// <summary>
        /// Runs f, then closes the channel and returns f's result. If f throws, CloseChannel is not
        /// reached and the channel stays cached until the next operation that completes or Dispose.
        /// </summary>
        private T WithChannelClosing<T>(Func<T> f)
        {
            var out_T = f();
            CloseChannel();
            return out_T;
        }

        /// <summary>
        /// Runs a remote call and converts only RpcException into an error result of type T,
        /// logging it with the command id. LicenseException and any other exception thrown inside f
        /// pass through unchanged.
        /// </summary>
        private T WithRpcExceptionHandling<T>(string commandId, Func<T> f) where T : LicensingResponseBase, new()
        {
            try
            {
                return f();
            }
            catch (RpcException e)
            {
                // Activator picks T's public constructor taking the exception; a T lacking such a
                // constructor would fail here with MissingMethodException.
                T errorResponse = (T)Activator.CreateInstance(typeof(T), e);
                LogErrorResponse(e, errorResponse, commandId);
                return errorResponse;
            }
        }

        /// <summary>
        /// Skips a call whose session has already expired, and answers a missing or NotAuthorized
        /// result by verifying the enrolled product again and retrying once. The enrolledProduct
        /// and primary arguments choose whose token expiry is checked and which product identity is
        /// verified.
        /// </summary>
        private T WithExpiredSessionTokenHandling<T>(Func<T> f, bool enrolledProduct, bool? primary) where T : ExpirableResponseBase, new()
        {
            // For enrolled products a null primary counts as secondary here; non-enrolled calls
            // use the assigner token expiry.
            DateTime tokenValidTo = enrolledProduct ? (primary.HasValue && primary.Value ? _licenseIdentity.ProductIdentity.SessionTokenValidTo : _licenseIdentity.Secondary_ProductIdentity.SessionTokenValidTo)
                                                    : _licenseIdentity.AssignerIdentity.SessionTokenValidTo;

            ExpirableResponseBase ft = null;
            // The call is made only while the token is valid according to local time, which
            // matches GetDTCTime's conversion to local time; with an offline identity it is always
            // made.
            if ((tokenValidTo > DateTime.Now) || _licenseIdentity.HasIdentity_Offline)
            {
                ft = f();
            }

            // A skipped call leaves ft null and is treated the same as a rejected one.
            if (ft == null || ft.NotAuthorized)
            {
                Logger.Trace($"Not authorized, creating new session with verification (primary={primary}).");
                // Recovery works only for enrolled products with a known slot: for assigner calls
                // (false, null) this throws LicenseException instead of retrying.
                AssertValidActivationState(enrolledProduct, primary);
                var verifyResponse = Verify_EnrolledProduct(primary.Value);
                switch (verifyResponse.Type)
                {
                    case VerifyResponse.Types.Success:
                        // The retried call's result is returned as is, even if it is rejected
                        // again; there is no second retry.
                        return f();
                    // The server wants the product instance reactivated, so the slot's permissions
                    // are marked deactivated and an empty Success is returned; callers then see
                    // success without any data from the original call.
                    case VerifyResponse.Types.ReactivationNeeded:
                        Logger.Info("Subscription reactivation is needed.");
                        if (primary.Value)
                        {
                            _licensePermissions.Permissions_Primary.Deactivate();
                        }
                        else
                        {
                            _licensePermissions.Permissions_Secondary.Deactivate();
                        }
                        return new T() { Type = ExpirableResponseBase.Types.Success };
                    case VerifyResponse.Types.Error:
                        // A failed re-verification becomes an error of the caller's response type,
                        // keeping the verification's message and NotAuthorized flag.
                        return new T
                        {
                            Type = ExpirableResponseBase.Types.Error,
                            NotAuthorized = verifyResponse.NotAuthorized,
                            Error = verifyResponse.Error,
                        };
                    default:
                        // RegistrationNeeded is the only other VerifyResponse type, and it is not
                        // expected when verifying an enrolled product.
                        throw new LicenseException($"Unexpected response when creating session with verification: {verifyResponse.Type.ToString()}");
                }
            }

            // ft holds the result of f, which returns T, so the cast always matches.
            return (T)ft;
        }

        /// <summary>
        /// Lists the assigner's license pools using the assigner session.
        /// </summary>
        private GetLicensesResponse GetLicenses()
        {
            return WithExpiredSessionTokenHandling(() => { return GetLicenses_Internal(); }, false, null);
        }

        /// <summary>
        /// Requests the pools available to the assigner for this application and version id, so
        /// only licenses matching the product are returned.
        /// </summary>
        private GetLicensesResponse GetLicenses_Internal()
        {
            Logger.Debug($"Getting assigner licenses (internal)");

            // The assigner id comes from a prior verification or CreateAssigner; without it
            // LicenseException is thrown with tag "AID".
            CheckNotNull_IdentityParam(_licenseIdentity.AssignerIdentity.Id, $"AID", false);

            var getLicensesRequest = new Pelvefen.Licensing.GetAssignerLicensesRequest
            {
                AssignerId = _licenseIdentity.AssignerIdentity.Id,
                Application = new Edf.Application
                {
                    Id = _productLicInfo.ApplicationId,
                },
                ApplicationVersion = new Edf.Application.Types.Version
                {
                    VersionId = _productLicInfo.VersionId,
                },
            };

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () =>
            {
                Logger.Debug($"AssignersClient.GetLicenses: request: {_sensitiveDataLoggingHelper.Mask(getLicensesRequest)}");
                var getLicensesResponse = AssignersClient.GetLicenses(getLicensesRequest, Ecp3MetadataFull(commandId, false, null));
                Logger.Debug($"AssignersClient.GetLicenses: response: {_sensitiveDataLoggingHelper.Mask(getLicensesResponse)}");

                return new GetLicensesResponse
                {
                    Type = ExpirableResponseBase.Types.Success,
                    LicensePools = getLicensesResponse.Licenses.Pool.ToList(),
                };
            });
        }

       /// <summary>
       /// Creates the assigner for a registered license key under the assigner session from the
       /// preceding verification.
       /// </summary>
       private CreateAssignerResponse CreateAssigner(string licenseKey, Dictionary<string, string> regAttributes, string language)
        {
            return WithExpiredSessionTokenHandling(() => { return CreateAssigner_Internal(licenseKey, regAttributes, language); }, false, null);
        }

        /// <summary>
        /// regAttributes must not be null here because it is enumerated directly; the registration
        /// path only reaches this after ValidateRegistrationAttributes read from it.
        /// </summary>
        private CreateAssignerResponse CreateAssigner_Internal(string licenseKey, Dictionary<string, string> regAttributes, string language)
        {
            Logger.Debug($"Creating assigner (internal, regAttributes={regAttributes?.Count}, language={language})");

            var createRequest = new Pelvefen.Licensing.CreateAssignerRequest
            {
                LicenseKey = licenseKey,
                Language = language,
            };
            foreach (var regAttribute in regAttributes)
            {
                createRequest.RegAttribute.Add(new Pelvefen.Licensing.RegAttribute
                {
                    Key = OriginalNameEnums.GetEnumFromOriginalName<Pelvefen.Licensing.RegAttribute.Types.Key>(regAttribute.Key),
                    Value = regAttribute.Value,
                });
            }

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"AssignersClient.Create: request: {_sensitiveDataLoggingHelper.Mask(createRequest)}");
                var createResponse = AssignersClient.Create(createRequest, Ecp3MetadataFull(commandId, false, null));
                Logger.Debug($"AssignersClient.Create: response: {_sensitiveDataLoggingHelper.Mask(createResponse)}");

                // The server answers with one of two cases: missing registration data, reported as
                // a plain error, or the new assigner id, which is stored for later calls.
                if (createResponse.ResponseCase == Pelvefen.Licensing.CreateAssignerResponse.ResponseOneofCase.CreateRequirement)
                {
                    return new CreateAssignerResponse { Type = CreateAssignerResponse.Types.Error, NotAuthorized = false, Error = $"Some of the required data was missing."};
                }
                else if (createResponse.ResponseCase == Pelvefen.Licensing.CreateAssignerResponse.ResponseOneofCase.AssignerId)
                {
                    _licenseIdentity.AssignerIdentity.Id = createResponse.AssignerId;
                    return new CreateAssignerResponse { Type = CreateAssignerResponse.Types.Success };
                }
                else
                {
                    Logger.Error($"Invalid create assigner response '{createResponse.ResponseCase}'.");
                    // Thrown inside the RPC lambda, so it is not converted into an error response
                    // and ends the public operation with an exception.
                    throw new LicenseException("Invalid create assigner response.");
                }
            });
        }

        /// <summary>
        /// Moves an existing product instance to another license or pool; wrapped with the assigner
        /// session expiry check.
        /// </summary>
        private ReassignResponse Reassign(string licId, bool isLicPool, bool primary)
        {
            return WithExpiredSessionTokenHandling(() => { return Reassign_Internal(licId, isLicPool, primary); }, false, null);
        }

        /// <summary>
        /// Needs the license or pool id, the assigner id and the slot's instance id; each missing
        /// value throws before any request.
        /// </summary>
        private ReassignResponse Reassign_Internal(string licId, bool isLicPool, bool primary)
        {
            Logger.Debug($"Reassigning (internal, subscription pool={isLicPool}, primary={primary})");

            CheckNotNull_IdentityParam(licId, $"LID", false);
            var assignerId = _licenseIdentity.AssignerIdentity.Id;
            var productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(assignerId, $"AID", false);
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);
            // Throws when the secondary slot is requested but the product info has no secondary
            // product code, which the cast just below relies on.
            AssertValidProductLicInfoState(_productLicInfo, primary);

            // The product code is sent as a decimal string, e.g. code 42 becomes "42".
            string productCode = (primary ? _productLicInfo.ProductCode
                                            : (uint)_productLicInfo.ProductCode_Secondary).ToString();

            var reassignRequest = new Pelvefen.Licensing.ReassignRequest
            {
                AssignerId = assignerId,
                ProductInstanceId = productInstanceId,
                ProductCode = productCode,
            };

            // A request names either a pool or a single license, decided by isLicPool.
            if (isLicPool)
            {
                reassignRequest.LicensePoolId = licId;
            }
            else
            {
                reassignRequest.LicenseId = licId;
            }

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () =>
            {
                Logger.Debug($"AssignersClient.Reassign: request: {_sensitiveDataLoggingHelper.Mask(reassignRequest)}");
                var reassignResponse = AssignersClient.Reassign(reassignRequest, Ecp3MetadataFull(commandId, false, null));
                Logger.Debug($"AssignersClient.Reassign: response: {_sensitiveDataLoggingHelper.Mask(reassignResponse)}");

                if (reassignResponse.ResponseCase == Pelvefen.Licensing.ReassignResponse.ResponseOneofCase.Success)
                {
                    // The instance id from the answer replaces the stored one, so later enrolled
                    // calls use the id the server reports.
                    Edf.Licensing.ProductInstance productInstance = reassignResponse.Success;

                    if (primary)
                    {
                        _licenseIdentity.ProductIdentity.InstanceId = productInstance.Id;
                    }
                    else
                    {
                        _licenseIdentity.Secondary_ProductIdentity.InstanceId = productInstance.Id;
                    }
                    // Permissions for the slot are refreshed from the returned instance, so
                    // activation can go on to GetPermissions with current data.
                    _licensePermissions.FromProductInstance(productInstance, primary);
                    return new ReassignResponse { Type = ReassignResponse.Types.Success };
                }
                else if (reassignResponse.ResponseCase == Pelvefen.Licensing.ReassignResponse.ResponseOneofCase.InsufficientUnits)
                {
                    // A lack of units is reported as a normal failure, not as an authorization
                    // problem.
                    return new ReassignResponse { Type = ReassignResponse.Types.Error, NotAuthorized = false, Error = $"Insufficient units." };
                }
                else
                {
                    Logger.Error($"Invalid reassign response '{reassignResponse.ResponseCase}'.");
                    throw new LicenseException("Invalid reassign response.");
                }
            });
        }

        /// <summary>
        /// Creates a new product instance under the assigner session for the given slot.
        /// </summary>
        private CreateProductInstanceResponse CreateProductInstance(string licId, bool isLicPool, bool primary, string displayName)
        {
            return WithExpiredSessionTokenHandling(() => { return CreateProductInstance_Internal(licId, isLicPool, primary, displayName); }, false, null);
        }

        /// <summary>
        /// Creates a secondary-slot instance (primary is fixed to false) while the expiry check and
        /// any re-verification use the primary enrolled product session, as used by silent
        /// reactivation.
        /// </summary>
        private CreateProductInstanceResponse CreateProductInstance_SilentReactivation(string licId, bool isLicPool, string displayName)
        {
            return WithExpiredSessionTokenHandling(() => { return CreateProductInstance_Internal(licId, isLicPool, false, displayName); }, true, true);
        }

        /// <summary>
        /// Describes this installation on an instance: application id, version id, device display
        /// name, and the product code for the slot. Used both for creation and for Update.
        /// </summary>
        private void FillProductInstanceApplicationInfo(Edf.Licensing.ProductInstance productInstance, bool primary, string displayName)
        {
            productInstance.AppInstance = new Edf.Licensing.ProductInstance.Types.ApplicationInstallation
            {
                Application = new Edf.Application
                {
                    Id = _productLicInfo.ApplicationId,
                },
                ApplicationVersion = new Edf.Application.Types.Version
                {
                    VersionId = _productLicInfo.VersionId,
                },
                Device = new Edf.Device
                {
                    DisplayName = displayName,
                },
            };

            // Checked before the product code is read so a missing secondary code surfaces as
            // LicenseException instead of an invalid cast from a null value.
            AssertValidProductLicInfoState(_productLicInfo, primary);
            productInstance.Product = new Edf.Product
            {
                ProductCode = primary ? _productLicInfo.ProductCode :
                                        (uint)_productLicInfo.ProductCode_Secondary,
            };
        }

        /// <summary>
        /// Builds the full instance description, sends it, and stores the instance id and secret
        /// the server assigned for the slot.
        /// </summary>
        private CreateProductInstanceResponse CreateProductInstance_Internal(string licId, bool isLicPool, bool primary, string displayName)
        {
            Logger.Debug($"Creating product instance (internal, subscription pool={isLicPool}, primary={primary})");

            CheckNotNull_IdentityParam(licId, $"LID", false);

            // The instance is created empty and filled field by field, because exactly one of
            // LicensePool or License is set depending on isLicPool.
            var productInstance = new Edf.Licensing.ProductInstance
            {
            };

            if (isLicPool)
            {
                productInstance.LicensePool = new Edf.Licensing.LicensePool
                {
                    Id = licId,
                };
            }
            else
            {
                productInstance.License = new Edf.Licensing.License
                {
                    Id = licId,
                };
            }

            FillProductInstanceApplicationInfo(productInstance, primary, displayName);

            // A secondary instance lists the primary instance id as a parallel instance when the
            // primary identity exists, tying both instances to the same installation.
            if (!primary && _licenseIdentity.ProductIdentity.HasIdentity)
            {
                productInstance.ParallelInstances.Add(_licenseIdentity.ProductIdentity.InstanceId);
            }

            var createRequest = new Pelvefen.Licensing.CreateProductInstanceRequest
            {
                ProductInstance = productInstance,
            };

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"ProductInstancesClient.Create: request: {_sensitiveDataLoggingHelper.Mask(createRequest)}");
                var createResponse = ProductInstancesClient.Create(createRequest, Ecp3MetadataFull(commandId, false, null));
                Logger.Debug($"ProductInstancesClient.Create: response: {_sensitiveDataLoggingHelper.Mask(createResponse)}");

                // The returned id and secret are what Verify_EnrolledProduct sends next to obtain
                // a product session; without storing them that verification would throw.
                if (primary)
                {
                    _licenseIdentity.ProductIdentity.InstanceId = createResponse.ProductInstance.Id;
                    _licenseIdentity.ProductIdentity.Secret = createResponse.Authenticators.Secret;
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.InstanceId = createResponse.ProductInstance.Id;
                    _licenseIdentity.Secondary_ProductIdentity.Secret = createResponse.Authenticators.Secret;
                }

                // Initial permissions for the slot come from the created instance.
                _licensePermissions.FromProductInstance(createResponse.ProductInstance, primary);
                return new CreateProductInstanceResponse { Type = CreateProductInstanceResponse.Types.Success };
            });
        }

        /// <summary>
        /// Deletes the slot's instance under that slot's own product session; force clears the
        /// local identity even when the server call fails.
        /// </summary>
        private DeleteProductInstanceResponse DeleteProductInstance(bool primary, bool force = false)
        {
            return WithExpiredSessionTokenHandling(() => { return DeleteProductInstance_Internal(primary, force); }, true, primary);
        }

        private DeleteProductInstanceResponse DeleteProductInstance_Internal(bool primary, bool force)
        {
            Logger.Debug($"Deleting product instance (internal, primary={primary})");

            // The instance id is required; a cleared slot makes this throw LicenseException with
            // tag "PIID".
            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var deleteRequest = new Pelvefen.Licensing.DeleteProductInstanceRequest
            {
                ProductInstanceId = productInstanceId,
            };

            string commandId = NewCommandId;
            var deleteResponse = WithRpcExceptionHandling(commandId, () =>
            { 
                Logger.Debug($"ProductInstancesClient.Delete: request: {_sensitiveDataLoggingHelper.Mask(deleteRequest)}");
                // Uses the slot's product token, so the product session must be valid or renewable
                // by the wrapper.
                var response = ProductInstancesClient.Delete(deleteRequest, Ecp3MetadataFull(commandId, true, primary));
                Logger.Debug($"ProductInstancesClient.Delete: response: {_sensitiveDataLoggingHelper.Mask(response)}");
            
                return new DeleteProductInstanceResponse { Type = DeleteProductInstanceResponse.Types.Success };
            });

            // Local identity of the slot is cleared on success or when forced; otherwise it is
            // kept so deletion can be retried.
            if ((deleteResponse.Type == DeleteProductInstanceResponse.Types.Success) || force)
            {
                // activation ID must be removed even in case of failure (e.g. network communication, server not available)
                if (primary)
                {
                    _licenseIdentity.ProductIdentity.Clear();
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.Clear();
                    return deleteResponse;
                }
            }

            return deleteResponse;
        }

        /// <summary>
        /// Sends the current application info for the slot's instance under its product session.
        /// </summary>
        private UpdateProductInstanceResponse Update(bool primary, string displayName)
        {
            return WithExpiredSessionTokenHandling(() => { return Update_Internal(primary, displayName); }, true, primary);
        }

        /// <summary>
        /// Used by NotifyOnUpgrade to report the new version; the server's answer may change the
        /// instance id, which is then stored.
        /// </summary>
        private UpdateProductInstanceResponse Update_Internal(bool primary, string displayName)
        {
            Logger.Debug($"Updating product instance (internal, primary={primary})");

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var productInstance = new Edf.Licensing.ProductInstance
            {
                Id = productInstanceId,
            };
            FillProductInstanceApplicationInfo(productInstance, primary, displayName);

            var updateRequest = new Pelvefen.Licensing.UpdateProductInstanceRequest
            {
                ProductInstance = productInstance,
            };

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"ProductInstancesClient.Update: request: {_sensitiveDataLoggingHelper.Mask(updateRequest)}");
                var updateResponse = ProductInstancesClient.Update(updateRequest, Ecp3MetadataFull(commandId, true, primary));
                Logger.Debug($"ProductInstancesClient.Update: response: {_sensitiveDataLoggingHelper.Mask(updateResponse)}");

                if (primary)
                {
                    // The id is read from the Success case of the answer and replaces the stored
                    // instance id.
                    _licenseIdentity.ProductIdentity.InstanceId = updateResponse.Success.Id;
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.InstanceId = updateResponse.Success.Id;
                }

                return new UpdateProductInstanceResponse { Type = UpdateProductInstanceResponse.Types.Success };
            });
        }

        /// <summary>
        /// Fetches permissions for the slot under its product session.
        /// </summary>
        private GetPermissionsResponse GetPermissions(bool primary)
        {
            return WithExpiredSessionTokenHandling(() => { return GetPermissions_Internal(primary); }, true, primary);
        }

        private GetPermissionsResponse GetPermissions_Internal(bool primary)
        {
            Logger.Debug($"Getting permissions (internal, primary={primary})");

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var getPermissionsRequest = new Pelvefen.Licensing.GetPermissionsRequest
            {
                ProductInstanceId = productInstanceId,
            };

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"ProductInstancesClient.GetPermissions: request: {_sensitiveDataLoggingHelper.Mask(getPermissionsRequest)}");
                var getPermissionsResponse = ProductInstancesClient.GetPermissions(getPermissionsRequest, Ecp3MetadataFull(commandId, true, primary));
                Logger.Debug($"ProductInstancesClient.GetPermissions: response: {_sensitiveDataLoggingHelper.Mask(getPermissionsResponse)}");

                // Any failure while applying the permissions, including parse errors, becomes a
                // LicenseException; it is thrown inside the RPC lambda and therefore reaches the
                // caller as an exception.
                try
                {
                    _licensePermissions.FromPermissions(getPermissionsResponse, primary);
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"Unable to process subscription permissions");
                    throw new LicenseException("Unable to process subscription permissions: " + e.Message);
                }

                // The raw permission states are returned along with Success for callers that need
                // them directly.
                return new GetPermissionsResponse { Type = GetPermissionsResponse.Types.Success, Permissions = getPermissionsResponse.Permissions };
            });
        }

        /// <summary>
        /// Reads which license or pool feeds the slot's instance; used by silent reactivation to
        /// decide whether a secondary unit is available.
        /// </summary>
        private GetProductInstanceLicenseResponse GetProductInstanceLicense(bool primary)
        {
            return WithExpiredSessionTokenHandling(() => { return GetProductInstanceLicense_Internal(primary); }, true, primary);
        }

        private GetProductInstanceLicenseResponse GetProductInstanceLicense_Internal(bool primary)
        {
            Logger.Debug($"Getting product instance licenses (internal, primary={primary})");

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var getProductInstanceLicenseRequest = new Pelvefen.Licensing.GetProductInstanceLicenseRequest
            {
                ProductInstanceId = productInstanceId,
            };

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                var getProductInstanceLicensesResponse = ProductInstancesClient.GetLicense(getProductInstanceLicenseRequest, Ecp3MetadataFull(commandId, true, primary));
                // The answer's source-of-units case decides whether the id and license list are
                // taken from a pool or from a single license.
                var isLicPool = getProductInstanceLicensesResponse.SourceOfUnitsCase == Pelvefen.Licensing.GetProductInstanceLicenseResponse.SourceOfUnitsOneofCase.LicensePool;
                var response = new GetProductInstanceLicenseResponse
                {
                    Type = ExpirableResponseBase.Types.Success,
                    ExpiryDate = ECP3Time.ToDateTime(getProductInstanceLicensesResponse.ExpirationDate),
                    IsLicPool = isLicPool,
                    Id = isLicPool ? getProductInstanceLicensesResponse.LicensePool.Id : getProductInstanceLicensesResponse.License.Id,
                    Licenses = isLicPool ? getProductInstanceLicensesResponse.LicensePool.License.ToList()
                                         : new List<Edf.Licensing.License>{ getProductInstanceLicensesResponse.License },
                };

                return response;
            });
        }

        /// <summary>
        /// Consumes units for the slot under its product session; quantity 0 serves as a status
        /// read returning current counters.
        /// </summary>
        private ConsumptionResponse Consume(uint quantity, List<string> unitIDs, bool primary)
        {
            return WithExpiredSessionTokenHandling(() => { return Consume_Internal(quantity, unitIDs, primary); }, true, primary);
        }

        private ConsumptionResponse Consume_Internal(uint quantity, List<string> unitIDs, bool primary)
        {
            var unitIDsShallSent = (unitIDs != null) ? (uint)unitIDs.Count : 0u;
            Logger.Debug($"Consuming (internal, quantity={quantity}, unit IDs count={unitIDsShallSent}, primary={primary}, offline={_licenseIdentity.HasIdentity_Offline})");

            // Only a positive quantity with an offline identity is handled locally; quantity 0 is
            // the status call made by activation and UpdateLicenseInfo, which run only with online
            // identities.
            if (quantity > 0 && _licenseIdentity.HasIdentity_Offline)
            {
                if (unitIDsShallSent > 0)
                {
                    // The offline state tracks only counts, so individual unit IDs cannot be
                    // consumed.
                    throw new LicenseException($"Cannot consume by unit IDs when offline.");
                }
                return Consume_Offline_Internal(quantity, primary);
            }

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var consumeRequest = new Pelvefen.Licensing.ConsumeRequest
            {
                ProductInstanceId = productInstanceId,
                Quantity = quantity,
            };

            // Unit IDs are sent only when given; their count equals quantity when called from
            // ConsumeUnits with IDs.
            if (unitIDsShallSent > 0)
            {
                consumeRequest.UnitId.AddRange(unitIDs);
            }

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"ProductInstancesClient.Consume: request: {_sensitiveDataLoggingHelper.Mask(consumeRequest)}");
                var consumeResponse = ProductInstancesClient.Consume(consumeRequest, Ecp3MetadataFull(commandId, true, primary));
                Logger.Debug($"ProductInstancesClient.Consume: response: {_sensitiveDataLoggingHelper.Mask(consumeResponse)}");

                // Refused consumption and exhausted units are plain failures; only the Success
                // case updates permissions and counters.
                if (consumeResponse.ResponseCase == Pelvefen.Licensing.ConsumeResponse.ResponseOneofCase.NotAllowed)
                {
                    return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, NotAuthorized = false, Error = $"Not allowed." };
                }
                else if (consumeResponse.ResponseCase == Pelvefen.Licensing.ConsumeResponse.ResponseOneofCase.NoMoreUnits)
                {
                    return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, NotAuthorized = false, Error = $"No more units." };
                }
                else if (consumeResponse.ResponseCase == Pelvefen.Licensing.ConsumeResponse.ResponseOneofCase.Success)
                {
                    // Permissions take both the unit counters and the answer's separate Consumed
                    // value for the slot.
                    _licensePermissions.FromConsume(consumeResponse.Success, consumeResponse.Consumed, primary);
                    return new ConsumptionResponse { Type = ConsumptionResponse.Types.Success, 
                        Consumed = consumeResponse.Success.Consumed, Free = consumeResponse.Success.Free, 
                        Total = consumeResponse.Success.Total, Offline = consumeResponse.Success.Offline};
                }
                else
                {
                    Logger.Error($"Invalid consume response '{consumeResponse.ResponseCase}'.");
                    // Thrown inside the RPC lambda, so an unexpected answer case ends the public
                    // operation with an exception.
                    throw new LicenseException("Invalid consume response.");
                }
            });
        }

        /// <summary>
        /// Consumes units locally against the slot's resource, allowing overusage above Total as
        /// set by the overusage function from offline activation.
        /// </summary>
        private ConsumptionResponse Consume_Offline_Internal(uint quantity, bool primary)
        {
            var overusageFactorComputeFunc = primary ? _overusageFactorComputeFuncPrimary : _overusageFactorComputeFuncSecondary;
            var permissions = primary ? _licensePermissions.Permissions_Primary : _licensePermissions.Permissions_Secondary;
            var resource = permissions.Resource;
            
            // free units plus the remaining overusage allowance
            var totalAvailable = overusageFactorComputeFunc == null ? UInt32.MaxValue : resource.Free + overusageFactorComputeFunc(resource.Total) - (resource.Consumed > resource.Total ? resource.Consumed - resource.Total : 0);

            // Example for the availability formula: Free 2, Total 10, Consumed 8 and an overusage
            // function giving 3 yields 2+3-0 = 5; with Free 0 and Consumed 12 it yields 0+3-2 = 1.
            // Without a function the limit is UInt32.MaxValue.
            if (totalAvailable < quantity)
            {
                // When the request exceeds availability, the remainder still available is taken
                // anyway and Free drops to 0, but an error is returned: available 1 and request 3
                // add 1 to Consumed and report "Not enough"; available 0 reports "No more".
                var notConsumedQuantity = Math.Min(quantity, totalAvailable);
                resource.Free = 0;
                resource.Consumed += notConsumedQuantity;

                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, 
                    Error = $"{(notConsumedQuantity == 0 ? "No more" : "Not enough")} offline units available." };
            }
            else
            {
                // Free shrinks by at most its own value, and any excess counts as overusage in
                // Consumed: Free 2 and quantity 5 leave Free 0 and raise Consumed by 5.
                if (resource.Free > 0)
                    resource.Free -= Math.Min(resource.Free, quantity);
                resource.Consumed += quantity;
                // ThisInstanceConsume mirrors Consumed so a later online activation can transfer
                // this consumption; it is an int, so counts above int.MaxValue would not fit.
                permissions.ThisInstanceConsume = (int)resource.Consumed;
                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Success, 
                    Consumed = resource.Consumed, Free = resource.Free, 
                    Total = resource.Total, Offline = resource.Offline};
            }
        }

        /// <summary>
        /// Releases units for the slot under its product session.
        /// </summary>
        private ConsumptionResponse Release(uint quantity, List<string> unitIDs, bool primary)
        {
            return WithExpiredSessionTokenHandling(() => { return Release_Internal(quantity, unitIDs, primary); }, true, primary);
        }

        private ConsumptionResponse Release_Internal(uint quantity, List<string> unitIDs, bool primary)
        {
            var unitIDsShallSent = (unitIDs != null) ? (uint)unitIDs.Count : 0u;
            Logger.Debug($"Releasing (internal, quantity={quantity}, unit IDs count={unitIDsShallSent}, primary={primary}, offline={_licenseIdentity.HasIdentity_Offline})");

            // Unlike Consume, any quantity including 0 goes to the local release path whenever an
            // offline identity exists.
            if (_licenseIdentity.HasIdentity_Offline)
            {
                if (unitIDsShallSent > 0)
                {
                    throw new LicenseException($"Cannot release by unit IDs when offline.");
                }

                return Release_Offline_Internal(quantity, primary);
            }

            string productInstanceId = primary ? _licenseIdentity.ProductIdentity.InstanceId : _licenseIdentity.Secondary_ProductIdentity.InstanceId;
            CheckNotNull_IdentityParam(productInstanceId, $"PIID", false);

            var releaseRequest = new Pelvefen.Licensing.ReleaseRequest
            {
                ProductInstanceId = productInstanceId,
                Quantity = quantity,
            };

            if (unitIDsShallSent > 0)
            {
                releaseRequest.UnitId.AddRange(unitIDs);
            }

            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"ProductInstancesClient.Release: request: {_sensitiveDataLoggingHelper.Mask(releaseRequest)}");
                var releaseResponse = ProductInstancesClient.Release(releaseRequest, Ecp3MetadataFull(commandId, true, primary));
                Logger.Debug($"ProductInstancesClient.Release: response: {_sensitiveDataLoggingHelper.Mask(releaseResponse)}");

                // Permissions are updated from the server's unit counters and Consumed value, the
                // same way a consumption answer is applied.
                _licensePermissions.FromConsume(releaseResponse.Units, releaseResponse.Consumed, primary);
                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Success, 
                    Consumed = releaseResponse.Units.Consumed, Free = releaseResponse.Units.Free, 
                    Total = releaseResponse.Units.Total, Offline = releaseResponse.Units.Offline};
            });
        }

        /// <summary>
        /// Returns units to the local resource, reversing overusage before restoring Free, and
        /// refuses when the slot's unit is undefined, not releasable, or the quantity exceeds what
        /// is consumed.
        /// </summary>
        private ConsumptionResponse Release_Offline_Internal(uint quantity, bool primary)
        {
            if (!primary && !_unitInfo.Secondary.HasValue)
            {
                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, 
                    Error = $"Unable to release secondary unit(s) from subscription because secondary unit is not defined." };
            }
            if (!(primary ? _unitInfo.Primary.Releasable : _unitInfo.Secondary.Value.Releasable))
            {
                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, 
                    Error = $"Unable to release secondary unit(s) from subscription because secondary unit is not releasable." };
            }
            var permissions = primary ? _licensePermissions.Permissions_Primary : _licensePermissions.Permissions_Secondary;
            var resource = permissions.Resource;

            // Refusing a quantity larger than Consumed also keeps the unsigned subtraction below
            // from wrapping around.
            if (resource.Consumed < quantity)
            {
                return new ConsumptionResponse { Type = ConsumptionResponse.Types.Error, 
                    Error = $"Unable to release more units that are in use." };
            }

            // While Free plus the returned units stays below Total, they go straight back to Free:
            // Total 10, Free 2, Consumed 8, release 3 gives Free 5 and Consumed 5.
            if (resource.Free + quantity < resource.Total)
            {
                resource.Free += quantity;
            }
            else if (resource.Consumed > resource.Total)
            {
                // With overusage, the units above Total are returned first: Total 10, Free 0,
                // Consumed 15, release 12 gives spare 5, Free 12-5 = 7 and Consumed 3.
                var spareSpace = resource.Consumed - resource.Total;
                if (quantity > spareSpace)
                {
                    resource.Free = quantity - spareSpace;
                }
            }
            else
            {
                // Otherwise Free is capped at Total: Total 10, Free 8, Consumed 2, release 2 gives
                // Free 10 and Consumed 0.
                resource.Free = resource.Total;
            }
            resource.Consumed -= quantity;

            // Kept in step with Consumed so a later transfer of consumption sees the reduced
            // count.
            permissions.ThisInstanceConsume = (int)resource.Consumed;

            return new ConsumptionResponse { Type = ConsumptionResponse.Types.Success, 
                Consumed = resource.Consumed, Free = resource.Free, 
                Total = resource.Total, Offline = resource.Offline};
        }

        /// <summary>
        /// Converts whole seconds since the Unix epoch in UTC to local time, matching the
        /// DateTime.Now comparison in WithExpiredSessionTokenHandling.
        /// </summary>
        private static DateTime GetDTCTime(ulong seconds)
        {
            var startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            startTime = startTime.AddSeconds(seconds);
            return startTime.ToLocalTime();
        }

        /// <summary>
        /// Sends CreateSession with plain headers, since no session token exists yet, and stores
        /// the new token and its expiry in the slot chosen by enrolledProduct and primary; enrolled
        /// calls need a non-null primary.
        /// </summary>
        private CreateSessionResponse CreateSession_Internal(Pelvefen.Licensing.CreateSessionRequest createSessionRequest, bool enrolledProduct, bool? primary)
        {
            string commandId = NewCommandId;
            return WithRpcExceptionHandling(commandId, () => 
            {
                Logger.Debug($"LicensingClient.CreateSession: request: {_sensitiveDataLoggingHelper.Mask(createSessionRequest)}");
                var createSessionResponse = LicensingClient.CreateSession(createSessionRequest, Ecp3Metadata(commandId));
                Logger.Debug($"LicensingClient.CreateSession: response: {_sensitiveDataLoggingHelper.Mask(createSessionResponse)}");

                if (!enrolledProduct)
                {
                    _licenseIdentity.AssignerIdentity.SessionToken = createSessionResponse.SessionToken;
                    _licenseIdentity.AssignerIdentity.SessionTokenValidTo = GetDTCTime(createSessionResponse.SessionValidTo);
                }
                else if (primary.Value)
                {
                    _licenseIdentity.ProductIdentity.SessionToken = createSessionResponse.SessionToken;
                    _licenseIdentity.ProductIdentity.SessionTokenValidTo = GetDTCTime(createSessionResponse.SessionValidTo);
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.SessionToken = createSessionResponse.SessionToken;
                    _licenseIdentity.Secondary_ProductIdentity.SessionTokenValidTo = GetDTCTime(createSessionResponse.SessionValidTo);
                }
                return new CreateSessionResponse
                {
                    Type = ExpirableResponseBase.Types.Success,
                    VerifyResponse = createSessionResponse.VerifyResponse,
                };
            });
        }

        /// <summary>
        /// Session creation that authenticates with a verification request; its answer carries the
        /// verification result that the caller processes.
        /// </summary>
        private CreateSessionResponse CreateSession(Pelvefen.Iam.VerifyRequest verifyRequest, bool enrolledProduct, bool? primary = null)
        {
            Logger.Debug($"Creating session with verify (enrolled product={enrolledProduct}, primary={(primary.HasValue ? primary.ToString() : "<empty>")})");

            var createSessionRequest = new Pelvefen.Licensing.CreateSessionRequest
            {
                VerifyRequest = verifyRequest,
            };
            return CreateSession_Internal(createSessionRequest, enrolledProduct, primary);
        }

        /// <summary>
        /// Session creation that authenticates with the slot's stored refresh token instead of
        /// credentials; a missing token throws with tag "PRT" or "ART".
        /// </summary>
        private CreateSessionResponse CreateSession(bool enrolledProduct, bool? primary)
        {
            Logger.Debug($"Creating session (enrolled product={enrolledProduct}, primary={(primary.HasValue ? primary.ToString() : "<empty>")})");

            string refreshToken = enrolledProduct ? (primary.Value ? _licenseIdentity.ProductIdentity.RefreshToken
                                                                    : _licenseIdentity.Secondary_ProductIdentity.RefreshToken)
                                                    : _licenseIdentity.AssignerIdentity.RefreshToken;
            CheckNotNull_IdentityParam(refreshToken, $"{(enrolledProduct ? "P" : "A")}RT", false);

            var createSessionRequest = new Pelvefen.Licensing.CreateSessionRequest
            {
                RefreshToken = refreshToken,
            };
            return CreateSession_Internal(createSessionRequest, enrolledProduct, primary);
        }

        /// <summary>
        /// One lock for all public operations. C# locks are re-entrant for the same thread, so
        /// Activate_Offline calling Deactivate, TransferConsumption calling ConsumeUnits, and
        /// UpdateLicenseInfo_Internal reading LicenseInfo do not deadlock.
        /// </summary>
        private object _licOperationLockObj = new object();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:WELVALIA.Core.Licensing.LicenseHandler"/> class.
        /// </summary>
        /// <param name="productLicInfo">The product license info (LicenseInfo).</param>
        /// <param name="ecpInfo">The ecp information (ECPInfo).</param>
        /// <param name="unitInfo">The unit information (UnitsInfo).</param>
        /// <param name="sensitiveDataLoggingSanitizeFunc">The sensitive data logging sanitize function. This function shall anonymize/remove passed string
        /// which are passed into in it. Can be null in case sensitive data logging shall be omitted.</param>
        public LicenseHandler(IProductLicInfo productLicInfo, IECPInfo ecpInfo, IUnitsInfo unitInfo, Func<string, string> sensitiveDataLoggingSanitizeFunc)
        {
            // Starts with no channel, an empty identity, permissions built from the product and
            // unit info, and no registration or pool data, so an identity must be activated or set
            // before any other operation.
            _productLicInfo = productLicInfo;
            _ecpInfo = ecpInfo;
            _unitInfo = unitInfo;
            _sensitiveDataLoggingHelper = new SensitiveDataLoggingHelper(sensitiveDataLoggingSanitizeFunc);
            _channel = null;
            _licenseIdentity = new LicenseIdentity(); 
            _licensePermissions = new LicensePermissions(_productLicInfo, _unitInfo);
            _registrationAttributeProtos = null;
            _licensePoolsInfo = null;
        }
        
        #region ILicenseHandler
        /// <summary>
        /// Performs the Activation Key activation (see CreateAssigner, Verify_LicenseKey, GetLicenses, CreateProductInstance, GetPermissions).
        /// 
        /// Activates the subscription using the specified <paramref name="licenseKey" />.
        /// </summary>
        /// <param name="licenseKey">The license key (Key-shaped string).</param>
        /// <param name="regAttributes">The reg attributes.</param>
        /// <param name="language">The language for registration.</param>
        /// <param name="displayName">The displayed name of the activated device.</param>
        /// <param name="fresh">If true, does not reactivate existing license activation, activates the product instance again from scratch.</param>
        /// <returns>For failure <see cref="ActivateResponse.Error" /> is set. Subscription state <see cref="LicenseInfo" /> can be obtained afterwards if successful.</returns>
        public ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh)
        {
            Logger.Debug($"Starting Activation Key activation (internal, reg attributes={regAttributes?.Count.ToString() ?? "<empty>"}, language={language ?? "<empty>"}, display name={displayName})");
            // Holds the lock for the whole activation and closes the channel when it returns
            // normally, so each activation starts on a fresh channel.
            lock (_licOperationLockObj)
            {
                return WithChannelClosing(() => { return Activate_LicenseKey_Internal(licenseKey, regAttributes, language, displayName, fresh); });
            }
        }
        
        /// <summary>
        /// License key activation: verify (with registration if values are supplied), list the
        /// assigner's pools, pick licenses, then run phase two. A RegistrationNeeded answer stops
        /// early and returns the attributes the caller must fill in before calling again.
        /// </summary>
        private ActivateResponse Activate_LicenseKey_Internal(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh)
        {
            // Supplying regAttributes selects the registration path, which requires the
            // definitions stored by an earlier RegistrationNeeded result from this handler.
            VerifyResponse verifyResponse = (regAttributes != null) ? Verify_LicenseKey_WithRegistration(licenseKey, regAttributes, language) : Verify_LicenseKey(licenseKey);
            if (verifyResponse.Type == VerifyResponse.Types.RegistrationNeeded)
            {
                // Definitions are translated for the caller: original proto key name, display and
                // input type from RegAttrUtils, and a confirmation label only for attributes that
                // must be confirmed.
                List<RegistrationAttribute> registrationAttributes = new List<RegistrationAttribute>();
                foreach (var registrationAttributeProto in verifyResponse.RegistrationAttributes)
                {
                    registrationAttributes.Add(new RegistrationAttribute
                    {
                        Key = registrationAttributeProto.Key.GetOriginalName(),
                        DisplayName = RegAttrUtils.KeyToDisplayName(registrationAttributeProto.Key),
                        ConfirmDisplayName = registrationAttributeProto.Confirmed ? RegAttrUtils.KeyToDisplayName(registrationAttributeProto.Key, true) : null,
                        InputType = RegAttrUtils.KeyToInputType(registrationAttributeProto.Key),
                        Regex = registrationAttributeProto.Regex,
                        Required = registrationAttributeProto.Required,
                        Default = registrationAttributeProto.Default,
                        Confirmed = registrationAttributeProto.Confirmed,
                    });
                }
                // Stored so the next call with values can be validated against exactly these
                // definitions.
                _registrationAttributeProtos = registrationAttributes;
                return new ActivateResponse
                {
                    Type = ActivateResponse.Types.RegistrationNeeded,
                    RegistrationAttributes = registrationAttributes,
                };
            }
            else if (verifyResponse.Type == VerifyResponse.Types.Error)
            {
                return new ActivateResponse
                {
                    Type = ActivateResponse.Types.Error,
                    Error = verifyResponse.Error,
                };
            }
            // Uses the assigner session the verification just created.
            GetLicensesResponse getLicensesResponse = GetLicenses();
            if (getLicensesResponse.Type == GetLicensesResponse.Types.Error)
            {
                return new ActivateResponse
                {
                    Type = ActivateResponse.Types.Error,
                    Error = getLicensesResponse.Error,
                };
            }
            // No pools or an empty first pool throw LicenseException instead of returning an error
            // response, so callers must handle both outcomes.
            if (getLicensesResponse.LicensePools.Count == 0)
            {
                Logger.Error("No subscription pools available for activation key.");
                throw new LicenseException("No subscription pools available for activation key.");
            }
            if (getLicensesResponse.LicensePools[0].License.Count == 0)
            {
                Logger.Error("No subscription available for subscription pool for activation key.");
                throw new LicenseException("No subscription available for subscription pool for activation key.");
            }
            if (getLicensesResponse.LicensePools[0].License.Count > 1)
            {
                Logger.Warn("More subscriptions available for subscription pool for activation key, using just the first.");
            }
            // Only the first license of the first pool is used for the primary unit; the secondary
            // defaults to the same license.
            var license = getLicensesResponse.LicensePools[0].License[0];
            var secondarylicense = license;
            // With a second pool, its first license is used for the secondary unit; if that pool
            // has no licenses the index throws, the catch keeps the primary license and a warning
            // is logged.
            if (getLicensesResponse.LicensePools.Count > 1)
            {
                try
                {
                    secondarylicense = getLicensesResponse.LicensePools[1].License[0];
                }
                catch
                {
                    Logger.Warn("More subscription pools available for activation key, using just the first.");
                }
            }

            // Activation goes by license id, not pool id, and the unit types of both licenses are
            // worked out from their product items by GetLicenseType.
            var activateResponse = Activate_PhaseTwo(license.Id, GetLicenseType(license), secondarylicense.Id, GetLicenseType(secondarylicense), false, displayName, fresh);
            if (activateResponse.Type == ActivateResponse.Types.Success)
            {
                // The activation type is recorded only on success, so a failed attempt leaves any
                // previous value.
                _licenseIdentity.ActivationType = ActivationType.LicenseKey;
            }
            return activateResponse;
        }

        /// <summary>
        /// Performs the Account activation phase 1 (see Verify_BusinessAccount or Verify_HomeUser, GetLicenses).
        /// 
        /// Activates the subscription using the specified <paramref name="email" /> and <paramref name="password" />.
        /// </summary>
        /// <param name="business">if set to <c>true</c> [business].</param>
        /// <param name="email">The email.</param>
        /// <param name="password">The password.</param>
        /// <returns>For failure <see cref="ActivateResponse.Error" /> is set. Subscription state <see cref="LicenseInfo" /> can be obtained afterwards if successful.</returns>
        public ActivateResponse Activate_Account_PhaseOne(bool business, string email, string password)
        {
            Logger.Debug($"Starting account activation (type={(business ? "Business" : "Home User")})");

            // Phase one logs in as a business or home user, lists the pools and builds the
            // selection data phase two needs, all under the lock.
            lock (_licOperationLockObj)
            {
                var verifyResponse = business ? Verify_BusinessAccount(email, password) : Verify_HomeUser(email, password);
                if (verifyResponse.Type == VerifyResponse.Types.Error)
                {
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = verifyResponse.Error };
                }

                var getLicensesResponse = GetLicenses();
                if (getLicensesResponse.Type == GetLicensesResponse.Types.Error)
                {
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = getLicensesResponse.Error };
                }

                // Rebuilt on every call, replacing any selection data from earlier calls.
                _licensePoolsInfo = new Dictionary<string, LicensePoolInfo>(getLicensesResponse.LicensePools.Count);
                List<LicensePoolExtended> licensePools = new List<LicensePoolExtended>(getLicensesResponse.LicensePools.Count);
                foreach (var licensePool in getLicensesResponse.LicensePools)
                {
                    Logger.Debug($"Subscription pool: {licensePool.Id}, #subscriptions: {licensePool.License?.Count}");
                    var licensesInfo = new Dictionary<string, LicenseUnitType>(licensePool.License != null ? licensePool.License.Count : 0);
                    LicenseUnitType licensePoolType = 0;
                    List<LicenseExtended> licenses = new List<LicenseExtended>();
                    // Each license is classified by the units its products consume; only licenses
                    // providing the primary or secondary unit are offered for selection.
                    foreach (var license in licensePool.License)
                    {
                        Logger.Debug("Subscription: {0}",license.DisplayName);
                        LicenseUnitType licenseType = 0;
                        List<LicenseItem> licenseItems = new List<LicenseItem>();
                        // Activation Key/EBA/EMA/HA can be assigned to multiple subscriptions, iIn that case bundle exists that contains multiple licensed items (products) then
                        // HA can be assigned to only one bundle, EBA/EMA can be assigned to multiple bundles.
                        var primaryItems = license.Item.Where(i => i.Product.UnitToConsume == _unitInfo.Primary.Unit);
                        // Count() runs the filter query each time it is called; one matching item
                        // is enough to mark the license as primary-capable.
                        if (primaryItems.Count() > 0)
                        {
                            // we are just using the primary unit for the license xml file, so if we find a product with the required primary unit we are ok and don't care for possible duplicates
                            licenseType |= LicenseUnitType.Primary;
                            if (primaryItems.Count() > 1)
                            {
                                Logger.Warn($"More products with primary unit {_unitInfo.Primary.Unit} found in subscription {license.DisplayName}.");
                            }
                            else
                            {
                                Logger.Debug($"Product with primary unit {_unitInfo.Primary.Unit} found in subscription {license.DisplayName}.");
                            }
                            // Only the first matching primary item is converted for the license
                            // item list, even when several match.
                            licenseItems.Add(primaryItems.First().LicensedItemToLicenseItem(_unitInfo));
                        }
                        // The secondary check runs only when the product defines a secondary unit;
                        // without it no license gets the Secondary flag.
                        if (_unitInfo.Secondary.HasValue)
                        {
                            var secondaryItems = license.Item.Where(i => i.Product.UnitToConsume == _unitInfo.Secondary.Value.Unit);
                            if (secondaryItems.Count() > 0)
                            {
                                licenseType |= LicenseUnitType.Secondary;
                                if (secondaryItems.Count() > 1)
                                {
                                    Logger.Warn($"More products with secondary unit {_unitInfo.Secondary.Value.Unit} found in subscription {license.DisplayName}.");
                                }
                                else
                                {
                                    Logger.Debug($"Product with secondary unit {_unitInfo.Secondary.Value.Unit} found in subscription {license.DisplayName}.");
                                }
                                licenseItems.Add(secondaryItems.First().LicensedItemToLicenseItem(_unitInfo));
                            }
                        }
                        // Items whose unit is neither the primary nor the secondary unit; they are
                        // listed only for bundle licenses.
                        var otherItems = license.Item.Where(i => (i.Product.UnitToConsume != _unitInfo.Primary.Unit) && (!_unitInfo.Secondary.HasValue || i.Product.UnitToConsume != _unitInfo.Secondary.Value.Unit));
                        if (otherItems.Count() > 0)
                        {
                            if (license.Type == Edf.Licensing.License.Types.ContainerType.Bundle)
                            {
                                Logger.Debug($"Adding {otherItems.Count()} other product items found in bundle subscription {license.DisplayName}.");
                                licenseItems.AddRange(otherItems.Select(op => op.LicensedItemToLicenseItem(_unitInfo)).ToList());
                            }
                            else
                            {
                                Logger.Warn($"Other product items found in non-bundle subscription {license.DisplayName}, skipping.");
                            }
                        }
                        // Licenses with neither flag are skipped before being added to
                        // licensesInfo, so phase two cannot select them.
                        if (licenseType == LicenseUnitType.None)
                        {
                            Logger.Trace($"Subscription {license.Id}({license.DisplayName}) does not provide any valid units");
                            continue;
                        }
                        
                        // IsExpired below compares this date against ECP3Time.Now; a null date
                        // counts as not expired.
                        DateTime? expirationDate = ECP3Time.ToDateTime(license.ExpirationDate);

                        // Owner joins the license manager's name with its mail in parentheses when
                        // a mail exists; with no manager both parts are null and the owner is an
                        // empty string.
                        licenses.Add(new LicenseExtended
                        {
                            ContainerType = license.Type.ContainerTypeToLicenseContainerType(),
                            UnitType = licenseType,
                            Name = license.DisplayName,
                            PublicId = license.Id,
                            Owner = license.LicenseManager?.Name +
                                    (!string.IsNullOrEmpty(license.LicenseManager?.Mail) ? "(" + license.LicenseManager?.Mail + ")" : ""),
                            Expires = expirationDate,
                            IsExpired = expirationDate.HasValue && expirationDate.Value < ECP3Time.Now,
                            Program = license.Program.ProgramToLicenseProgram(),
                            LicenseItems = licenseItems,
                        });
                        // The pool's unit type is the union of its licenses' types: one Primary
                        // license and one Secondary license give Primary|Secondary.
                        licensePoolType |= licenseType;
                        // Dictionary.Add throws ArgumentException if the same license id appears
                        // twice in one pool.
                        licensesInfo.Add(license.Id, licenseType);
                    }
                    // Indexer assignment, so a repeated pool id overwrites the earlier entry.
                    _licensePoolsInfo[licensePool.Id] = new LicensePoolInfo { UnitType = licensePoolType, LicensesInfo = licensesInfo };
                    
                    //iterate over path, find account and determine source of activation
                    if(licensePool.PathItem.Where(pi=> pi.Type == Edf.Licensing.LicensePool.Types.PathItem.Types.Type.Account && pi.DisplayName.Equals("Business account", StringComparison.InvariantCultureIgnoreCase)).Count(
                        ) ==1)
                    {
                        // A pool's source is decided by the display names of its Account path
                        // items, compared without regard to case; a name counts only when exactly
                        // one Account item carries it, and the checks run in the order shown.
                        _licensePoolsInfo[licensePool.Id].Source = LicensePoolInfo.LicensePoolSource.EBA;
                    }
                    else if((licensePool.PathItem.Where(pi => pi.Type == Edf.Licensing.LicensePool.Types.PathItem.Types.Type.Account && pi.DisplayName.Equals("Msp administrator", StringComparison.InvariantCultureIgnoreCase)).Count()
                        == 1))
                    {
                        _licensePoolsInfo[licensePool.Id].Source = LicensePoolInfo.LicensePoolSource.EMA;
                    }
                    else if ((licensePool.PathItem.Where(pi => pi.Type == Edf.Licensing.LicensePool.Types.PathItem.Types.Type.Account && pi.DisplayName.Equals("Home user", StringComparison.InvariantCultureIgnoreCase)).Count()
                        == 1))
                    {
                        _licensePoolsInfo[licensePool.Id].Source = LicensePoolInfo.LicensePoolSource.EHA;
                    }
                    else if ((licensePool.PathItem.Where(pi => pi.Type == Edf.Licensing.LicensePool.Types.PathItem.Types.Type.Account && pi.DisplayName.Equals("Security admin", StringComparison.InvariantCultureIgnoreCase)).Count()
                        == 1))
                    {
                        _licensePoolsInfo[licensePool.Id].Source = LicensePoolInfo.LicensePoolSource.ELA;
                    }
                    else
                    {
                        // Pools whose path matches none of the known account names keep source
                        // Unknown, which phase two maps to ActivationType.Unknown.
                        _licensePoolsInfo[licensePool.Id].Source = LicensePoolInfo.LicensePoolSource.Unknown;
                    }

                    // Pools are listed even when none of their licenses qualified, with an empty
                    // license list.
                    licensePools.Add(new LicensePoolExtended
                    {
                        ID = licensePool.Id,
                        Licenses = licenses,
                        Path = licensePool.PathItem.Select(pi=> new PathItem { DisplayName = pi.DisplayName, Type = pi.Type.PathItemTypeToItemType()}).ToList(),
                    });
                }

                // Pools are ordered by the display name of their Account path item. Every pool must
                // have an Owner item, or FirstOrDefault returns null and .DisplayName throws.
                return new ActivateResponse { Type = ActivateResponse.Types.Success, LicensePools = licensePools.OrderBy(lp => lp.Path.Where(pi => pi.Type == PathItem.ItemType.Account).FirstOrDefault().DisplayName).ToList() };
            }
        }

        /// <summary>
        /// Activates the subscription using the specified <paramref name="selectedLicenseOrPoolId" />.
        /// 
        /// Performs the Account activation phase 2 (see Reassign, CreateProductInstance, Verify_EnrolledProduct, GetPermissions, Consume).
        /// </summary>
        /// <param name="selectedLicenseOrPoolId">The selected license or pool identifier.</param>
        /// <param name="displayName">The displayed name of the activated device.</param>
        /// <param name="fresh">If true, does not reactivate existing license activation, activates the product instance again from scratch.</param>
        /// <returns>
        /// For failure <see cref="ActivateResponse.Error" /> is set. Subscription state <see cref="LicenseInfo" /> can be obtained afterwards if successful.
        /// </returns>
        /// <exception cref="WELVALIA.Core.Licensing.LicenseException">
        /// Cannot determine selected subscription or subscription pool type: '{selectedLicenseOrPoolId}' not found.
        /// </exception>
        public ActivateResponse Activate_Account_PhaseTwo(string selectedLicenseOrPoolId, string displayName, bool fresh)
        {
            // Resolves the selected id against phase one's data: a pool id first, then a license
            // id inside any pool, taking the first pool that contains it.
            lock (_licOperationLockObj)
            {
                bool isLicPool = false;
                LicenseUnitType licType = 0;
                LicensePoolInfo.LicensePoolSource activationType = LicensePoolInfo.LicensePoolSource.Unknown;
                bool found = false;
                if (_licensePoolsInfo != null)
                {
                    if (_licensePoolsInfo.ContainsKey(selectedLicenseOrPoolId))
                    {
                        isLicPool = true;
                        licType = _licensePoolsInfo[selectedLicenseOrPoolId].UnitType;
                        activationType = _licensePoolsInfo[selectedLicenseOrPoolId].Source;
                        found = true;
                    }
                    else
                    {
                        foreach (var licensePoolInfo in _licensePoolsInfo.Values)
                        {
                            if (licensePoolInfo.LicensesInfo.ContainsKey(selectedLicenseOrPoolId))
                            {
                                isLicPool = false;
                                licType = licensePoolInfo.LicensesInfo[selectedLicenseOrPoolId];
                                activationType = licensePoolInfo.Source;
                                found = true;
                                break;
                            }
                        }
                    }
                }
                // Reached when phase one has not run, its data was cleared by a successful phase
                // two, or the id is unknown; all of these throw LicenseException.
                if (!found)
                {
                    var exceptionDetails = $"Cannot determine selected subscription or subscription pool type: '{selectedLicenseOrPoolId}' not found.";
                    Logger.Error(exceptionDetails);
                    throw new LicenseException(exceptionDetails);
                }
                // The same id and unit type serve both the primary and the secondary slot, so one
                // selected license or pool supplies both units.
                var result = WithChannelClosing(() => { return Activate_PhaseTwo(selectedLicenseOrPoolId, licType, selectedLicenseOrPoolId, licType, isLicPool, displayName, fresh); });
                if (result.Type == ActivateResponse.Types.Success)
                {
                    // The pool's source is mapped to an activation type only after success.
                    switch (activationType)
                    {
                        case LicensePoolInfo.LicensePoolSource.EBA:
                            _licenseIdentity.ActivationType = ActivationType.BusinessAccount;
                            break;
                        case LicensePoolInfo.LicensePoolSource.EMA:
                            _licenseIdentity.ActivationType = ActivationType.MspAdministrator;
                            break;
                        case LicensePoolInfo.LicensePoolSource.EHA:
                            _licenseIdentity.ActivationType = ActivationType.HomeUser;
                            break;
                        case LicensePoolInfo.LicensePoolSource.ELA:
                            _licenseIdentity.ActivationType = ActivationType.SecurityAdmin;
                            break;
                        case LicensePoolInfo.LicensePoolSource.Unknown:
                        default:
                            _licenseIdentity.ActivationType = ActivationType.Unknown;
                            break;
                    }
                    // Selection data is dropped so another phase two needs a fresh phase one.
                    _licensePoolsInfo = null;
                }
                return result;
            }
        }

        /// <summary>
        /// For primary or secondary unit <paramref name="primary" /> performs the following:
        /// <list type="bullet">
        /// <item>
        ///     <description>either reactivate an existing license activation (see Verify_EnrolledProduct)</description>
        /// </item>
        /// <item>
        ///     <description>or activate the product instance again from scratch (see CreateProductInstance, Verify_EnrolledProduct)</description>
        /// </item>
        /// <item>
        ///     <description>gets product instance permissions (see GetPermissions)</description>
        /// </item>
        /// <item>
        ///     <description>gets product instance consumption (see Consume)</description>
        /// </item>
        /// </list>
        /// </summary>
        /// <returns>For failure <see cref="ActivateResponse.Error"/> is set. Success otherwise</returns>
        private ActivateResponse Activate_PhaseTwo_Internal(string selectedLicOrPoolId, bool isLicPool, string displayName, bool hasIdentity, bool primary, bool fresh, bool silentReactivationMode = false)
        {
            CreateProductInstanceResponse createProductInstanceResponse;
            VerifyResponse verifyResponse;
            GetPermissionsResponse getPermissionsResponse;

            // An existing online identity is reactivated by reassigning its instance to the
            // selection, unless fresh forces a new instance. A new instance needs a verification
            // right away to get the product session the later calls use.
            if (hasIdentity && !fresh)
            {
                Logger.Trace($"Reactivating ({(primary ? "primary" : "secondary")})");
                var reassignResponse = Reassign(selectedLicOrPoolId, isLicPool, primary);
                if (reassignResponse.Type == ReassignResponse.Types.Error)
                {
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = reassignResponse.Error };
                }
            }
            else
            {
                // Silent mode builds the secondary instance while relying on the primary product
                // session instead of an assigner login.
                if (!silentReactivationMode) {
                    createProductInstanceResponse = CreateProductInstance(selectedLicOrPoolId, isLicPool, primary, displayName);
                } else {
                    createProductInstanceResponse = CreateProductInstance_SilentReactivation(selectedLicOrPoolId, isLicPool, displayName);
                }

                if (createProductInstanceResponse.Type == CreateProductInstanceResponse.Types.Error)
                {
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = createProductInstanceResponse.Error };
                }

                // The new instance has no session yet; this verification stores its tokens so
                // GetPermissions and Consume can authenticate.
                verifyResponse = Verify_EnrolledProduct(primary);

                if (verifyResponse.Type == VerifyResponse.Types.Error)
                {
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = verifyResponse.Error };
                }
            }

            // Reached on both paths, so every activated slot ends with current permissions and
            // counters.
            getPermissionsResponse = GetPermissions(primary);

            if (getPermissionsResponse.Type == GetPermissionsResponse.Types.Error)
            {
                return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = getPermissionsResponse.Error };
            }

            // Consuming 0 units fetches the current counters without using any.
            var consumeResponse = Consume(0, null, primary);

            if (consumeResponse.Type == ConsumptionResponse.Types.Error)
            {
                return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = consumeResponse.Error };
            }

            return new ActivateResponse { Type = ActivateResponse.Types.Success };
        }

        /// <summary>
        /// Performs the product subscription activation phase 2.
        /// </summary>
        /// <returns>For failure <see cref="ActivateResponse.Error"/> is set. Success otherwise</returns>
        private ActivateResponse Activate_PhaseTwo(string selectedLicOrPoolId, LicenseUnitType licType,  string selectedLicOrPoolId_Secondary, LicenseUnitType licType_Secondary, bool isLicPool, string displayName, bool fresh)
        {
            // Activates the primary slot, then handles the secondary: activate it when the
            // secondary license has secondary units, otherwise remove any old secondary instance.
            // Afterwards the offline identity is dropped and consumption from the replaced
            // identity is carried over.
            Logger.Debug($"Continuing activation (subscription pool={isLicPool}, type={licType}, display name={displayName})");

            // A selection with Primary|Secondary passes; Secondary alone throws LicenseException.
            if ((licType & LicenseUnitType.Primary) == 0) // no xor because of bundles
            {
                var details = $"The selected subscription(s) do not contain required primary units ({LicenseUnitType.Primary.ToString()}).";
                Logger.Error(details);
                throw new LicenseException(details);
            }
            
            // Consumption is carried over from an offline identity, or from an online one whose
            // slot was deactivated; both flags are taken before activation changes the identity.
            bool hasPrimaryIdentityToTransferConsumption = _licenseIdentity.HasIdentity_Offline
                                                || (_licenseIdentity.HasIdentity_Online && _licensePermissions.Permissions_Primary.Deactivated);
            bool hasSecondaryIdentityToTransferConsumption = _licenseIdentity.HasIdentity_Offline
                                                || (_licenseIdentity.HasIdentity_Online && _licensePermissions.Permissions_Secondary.Deactivated);

            // Only quantity-consumed, releasable units with a positive count are carried over;
            // anything else contributes 0 so no transfer happens.
            uint consumedPrimary = (uint)((hasPrimaryIdentityToTransferConsumption && _unitInfo.Primary.ConsumptionType == UnitInfo.UnitConsumptionType.Quantity
                                            && _unitInfo.Primary.Releasable && _licensePermissions.Permissions_Primary.ThisInstanceConsume > 0
                                            ? _licensePermissions.Permissions_Primary.ThisInstanceConsume : 0));

            uint consumedSecondary = (uint)((hasSecondaryIdentityToTransferConsumption && _unitInfo.Secondary.HasValue && _unitInfo.Secondary.Value.ConsumptionType == UnitInfo.UnitConsumptionType.Quantity
                                            && _unitInfo.Secondary.Value.Releasable && _licensePermissions.Permissions_Secondary.ThisInstanceConsume > 0
                                            ? _licensePermissions.Permissions_Secondary.ThisInstanceConsume : 0));

            //create/reactivate primary
            var activateOutcomePrimary = Activate_PhaseTwo_Internal(selectedLicOrPoolId, isLicPool, displayName, _licenseIdentity.HasIdentity_Online, true, fresh);
            // The primary slot reactivates when an online identity exists and creates a new
            // instance otherwise; a primary failure returns before the secondary is touched.
            if (activateOutcomePrimary.Type == ActivateResponse.Types.Error)
            {
                return activateOutcomePrimary;
            }

            //handling of secondary
            if ((licType_Secondary & LicenseUnitType.Secondary) != LicenseUnitType.None)
            {
                // The secondary slot is activated with the secondary selection and its own
                // identity flag, so it may create an instance while the primary was reassigned.
                var activateOutcomeSecondary = Activate_PhaseTwo_Internal(selectedLicOrPoolId_Secondary, isLicPool, displayName, _licenseIdentity.HasIdentity_Secondary_Online, false, fresh);
                if (activateOutcomeSecondary.Type == ActivateResponse.Types.Error)
                {
                    return activateOutcomeSecondary;
                }
            } else if (_licenseIdentity.HasIdentity_Secondary_Online)
            {
                // The new selection has no secondary units but an old secondary instance exists:
                // an active one is deleted on the server (forced when fresh), a deactivated one is
                // only cleared locally.
                if (!_licensePermissions.Permissions_Secondary.Deactivated)
                {
                    // previously activated with secondary unit: deactivate
                    var deactivateOutcomeSecondary = DeleteProductInstance(false, fresh);
                    
                    if (deactivateOutcomeSecondary.Type == DeleteProductInstanceResponse.Types.Error)
                    {
                        // A failed deletion is only logged; activation still succeeds and the
                        // server may keep the old secondary instance.
                        Logger.Warn($"Secondary deactivation failed with error: {deactivateOutcomeSecondary.Error}. This may leave an orphaned Activated Device in your EBA/EMA account. Please finish the deactivation in your EBA/EMA account's Activated Devices section.");
                    }
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.Clear();
                }
                // Secondary permissions are cleared in both cases so no stale secondary state
                // remains.
                _licensePermissions.Permissions_Secondary.Clear();
            }

            // Cleared only after the online activation succeeded, so a failure earlier keeps the
            // offline identity usable.
            if (_licenseIdentity.HasIdentity_Offline)
            {
                Logger.Trace("Clearing previous offline identity.");
                _licenseIdentity.Clear_Offline();
            }

            // Transfers run after the offline identity is gone, so ConsumeUnits takes the online
            // path and charges the new activation.
            if (hasPrimaryIdentityToTransferConsumption)
            {
                if (consumedPrimary > 0)
                {
                    TransferConsumption(consumedPrimary, true);
                }
            }
            if (hasSecondaryIdentityToTransferConsumption)
            {
                if (consumedSecondary > 0)
                {
                    TransferConsumption(consumedSecondary, false);
                }
            }

            return new ActivateResponse { Type = ActivateResponse.Types.Success };
        }
        
        /// <summary>
        /// Activates the product with Offline identity.
        /// </summary>
        /// <param name="offlineLicFileContents">The offline lic file contents.</param>
        /// <param name="overusageFactorComputeFuncPrimary">The overusage factor function for primary unit: for a given unit count returns how many 
        /// more units is allowed to be used without limit (if consumption by quantity is allowed) above the existing amount.</param>
        /// <param name="overusageFactorComputeFuncSecondary">The overusage factor function for secondary unit.</param>
        /// <param name="offlineFeatures">The offline features.</param>
        /// <returns>For failure <see cref="ActivateResponse.Error" /> is set. Success otherwise.</returns>
        public ActivateResponse Activate_Offline(string offlineLicFileContents, Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary, List<string> offlineFeatures)
        {
            Logger.Debug("Starting offline activation");

            lock (_licOperationLockObj)
            {
                try
                {
                    // Stored before FromOffline because the offline permissions and later local
                    // consumption both need them.
                    _overusageFactorComputeFuncPrimary = overusageFactorComputeFuncPrimary;
                    _overusageFactorComputeFuncSecondary = overusageFactorComputeFuncSecondary;

                    // Captured before anything is cleared, because the identity is reset further
                    // down and the transfer decision depends on the earlier state.
                    bool hasOnlineIdentity = _licenseIdentity.HasIdentity;

                    // Same carry-over rule as online activation: only quantity-consumed,
                    // releasable units with a positive count for this instance.
                    uint consumedPrimary = (uint)((hasOnlineIdentity && _unitInfo.Primary.ConsumptionType == UnitInfo.UnitConsumptionType.Quantity
                                                    && _unitInfo.Primary.Releasable && _licensePermissions.Permissions_Primary.ThisInstanceConsume > 0
                                                    ? _licensePermissions.Permissions_Primary.ThisInstanceConsume : 0));

                    uint consumedSecondary = (uint)((hasOnlineIdentity && _unitInfo.Secondary.HasValue && _unitInfo.Secondary.Value.ConsumptionType == UnitInfo.UnitConsumptionType.Quantity
                                                    && _unitInfo.Secondary.Value.Releasable && _licensePermissions.Permissions_Secondary.ThisInstanceConsume > 0
                                                    ? _licensePermissions.Permissions_Secondary.ThisInstanceConsume : 0));

                    // The offline file is applied before any online deactivation, so an unreadable
                    // file fails before the online activation is touched.
                    _licensePermissions.FromOffline(offlineLicFileContents, consumedPrimary, consumedSecondary, _overusageFactorComputeFuncPrimary, _overusageFactorComputeFuncSecondary, offlineFeatures);

                    if (_licenseIdentity.HasIdentity_Online)
                    {
                        Logger.Info("Deactivating online subscription activation.");

                        // Nested call that takes the same lock again and runs under its own
                        // WithChannelClosing; a failure is only logged and offline activation
                        // continues.
                        var deactivateOutcome = Deactivate();
                        if (deactivateOutcome.Type == DeactivateResponse.Types.Error)
                        {
                            Logger.Warn("Unable to deactivate online subscription activation, error {0}", deactivateOutcome.Error);
                        }
                    }

                    // The whole identity is reset and only the offline file contents are kept as
                    // the new identity.
                    _licenseIdentity.Clear();
                    _licenseIdentity.OfflineIdentity = offlineLicFileContents;

                    // transfer possible consumption
                    if (hasOnlineIdentity)
                    {
                        // With the offline identity now set, ConsumeUnits takes the local path,
                        // charging the carried-over units against the offline resource.
                        if (consumedPrimary > 0)
                        {
                            TransferConsumption(consumedPrimary, true);
                        }

                        if (consumedSecondary > 0)
                        {
                            TransferConsumption(consumedSecondary, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including LicenseException from parsing or deactivation,
                    // becomes an error response carrying the exception message.
                    Logger.Error("Offline activation failed with exception '{0}'", e.Message);
                    return new ActivateResponse { Type = ActivateResponse.Types.Error, Error = e.Message };
                }

                // Set only when every step finished without an exception.
                _licenseIdentity.ActivationType = ActivationType.Offline;

                return new ActivateResponse { Type = ActivateResponse.Types.Success };
            }
        }

        /// <summary>
        /// Re-consumes units carried over from a replaced identity through the public ConsumeUnits
        /// path; a failure is logged as a warning and does not fail the activation.
        /// </summary>
        private void TransferConsumption(uint consumption, bool primary)
        {
            Logger.Info($"Consuming {consumption} {(primary ? "primary" : "secondary")} unit(s) from previous activation.");

            var consumeOutcome = ConsumeUnits(consumption, primary);
            if (consumeOutcome.Type == ResourcesResponse.Types.Error)
            {
                Logger.Warn($"Unable to consume {consumption} {(primary ? "primary" : "secondary")} unit(s) from subscription, error: {consumeOutcome.Error}");
            }
        }

        /// <summary>
        /// Performs the subscription deactivation (see DeleteProductInstance).
        /// </summary>
        /// <returns>
        /// For failure <see cref="DeactivateResponse.Error" /> is set.
        /// </returns>
        public DeactivateResponse Deactivate()
        {
            Logger.Debug("Starting dectivation");

            lock (_licOperationLockObj)
            {
                // An offline identity needs no server call, so deactivation just drops it locally;
                // online deactivation deletes the product instances.
                if (!_licenseIdentity.HasIdentity_Offline)
                {
                    return WithChannelClosing(() => { return Deactivate_Internal(); });
                }
                _licenseIdentity.Clear_Offline();
                return new DeactivateResponse { Type = DeactivateResponse.Types.Success };
            }
        }

        /// <summary>
        /// For primary and (if applicable) secondary unit performs the following:
        /// <list type="bullet">
        /// <item>
        ///     <description>deletes product activation instance (see DeleteProductInstance)</description>
        /// </item>
        /// </list>
        /// </summary>
        /// <returns>
        /// For failure <see cref="DeactivateResponse.Error" /> is set.
        /// </returns>
        private DeactivateResponse Deactivate_Internal()
        {
            // Deletes the secondary instance first, then the primary, stopping at the first
            // failure; a secondary failure therefore leaves the primary activation intact.
            Logger.Debug("Starting dectivation (internal)");

            if (_licenseIdentity.HasIdentity_Secondary_Online)
            {
                var deleteProductInstanceResponseSecondary = DeleteProductInstance(false);
                
                // DeleteProductInstance has already cleared the secondary identity on success, and
                // its permissions are cleared here as well.
                if (deleteProductInstanceResponseSecondary.Type == DeleteProductInstanceResponse.Types.Error)
                {
                    return new DeactivateResponse { Type = DeactivateResponse.Types.Error, Error = deleteProductInstanceResponseSecondary.Error };
                }
                _licensePermissions.Permissions_Secondary.Clear();
            }

            var deleteProductInstanceResponsePrimary = DeleteProductInstance(true);
            
            if (deleteProductInstanceResponsePrimary.Type == DeleteProductInstanceResponse.Types.Error)
            {
                return new DeactivateResponse { Type = DeactivateResponse.Types.Error, Error = deleteProductInstanceResponsePrimary.Error };
            }
            _licensePermissions.Permissions_Primary.Clear();
            // The whole identity, including the assigner part, is cleared only after the primary
            // instance is gone.
            _licenseIdentity.Clear();

            return new DeactivateResponse { Type = DeactivateResponse.Types.Success };
        }

        /// <summary>
        /// Throws LicenseException when a secondary operation is requested but the product defines
        /// no secondary unit; primary requests always pass.
        /// </summary>
        private void AssertValidUnitInfoState(bool primary, string action)
        {
            if (!primary)
            {
                if (!_unitInfo.Secondary.HasValue)
                {
                    var details = $"Unable to {action} secondary unit(s) because secondary unit is not defined.";
                    Logger.Error(details);
                    throw new LicenseException(details);
                }
            }
        }

        /// <summary>
        /// Consumes units with product instance <paramref name="primary"/> (see Consume).
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="primary"><c>true</c> when consumes primary units, <c>false</c> otherwise</param>
        /// <returns>
        /// For failure <see cref="ResourcesResponse.Error" /> is set. Unit consumption <see cref="LicenseInfo" /> can be obtained afterwards if successful.
        /// </returns>
        public ResourcesResponse ConsumeUnits(uint quantity, bool primary)
        {
            // Unit checks run before taking the lock, so invalid requests return without waiting
            // for other operations.
            AssertValidUnitInfoState(primary, "consume");

            var unitInfo = primary ? _unitInfo.Primary : _unitInfo.Secondary.Value;
            Logger.Debug($"Consuming {quantity} {(primary ? "primary" : "secondary")} unit(s) ({unitInfo.Unit}) by quantity");

            // ConsumptionType is a flag set; a unit may allow quantity, unit IDs, or both.
            if ((unitInfo.ConsumptionType & UnitInfo.UnitConsumptionType.Quantity) == 0)
            {
                Logger.Error($"Unable to consume unit(s) because consumption by quantity is not allowed for this unit.");
                return new ResourcesResponse {
                    Type = ResourcesResponse.Types.Error,
                    Error = $"Unable to consume unit(s) because consumption by quantity is not allowed for this unit."
                };
            }

            lock (_licOperationLockObj)
            {
                // No unit IDs are passed, so the server receives a pure quantity request.
                return WithChannelClosing(() => { return ConsumeUnits_Internal(quantity, null, primary); });
            }
        }

        /// <summary>
        /// Consumes units with product instance <paramref name="primary"/> (see Consume).
        /// </summary>
        /// <param name="unitIDs">The unit IDs.</param>
        /// <param name="primary"><c>true</c> when consumes primary units, <c>false</c> otherwise</param>
        /// <returns>
        /// For failure <see cref="ResourcesResponse.Error" /> is set. Unit consumption <see cref="LicenseInfo" /> can be obtained afterwards if successful.
        /// </returns>
        public ResourcesResponse ConsumeUnits(List<string> unitIDs, bool primary)
        {
            AssertValidUnitInfoState(primary, "consume");

            var unitInfo = primary ? _unitInfo.Primary : _unitInfo.Secondary.Value;
            // The quantity sent is the number of IDs, e.g. three IDs consume three units.
            Logger.Debug($"Consuming {unitIDs.Count} {(primary ? "primary" : "secondary")} unit(s) ({unitInfo.Unit}) by unit IDs");

            if ((unitInfo.ConsumptionType & UnitInfo.UnitConsumptionType.UnitId) == 0)
            {
                Logger.Error($"Unable to consume unit(s) because consumption by unit IDs is not allowed for this unit.");
                return new ResourcesResponse {
                    Type = ResourcesResponse.Types.Error,
                    Error = $"Unable to consume unit(s) because consumption by uint IDs is not allowed for this unit." };
            }

            lock (_licOperationLockObj)
            {
                return WithChannelClosing(() => { return ConsumeUnits_Internal((uint)unitIDs.Count, unitIDs, primary); });
            }
        }

        /// <summary>
        /// Maps the internal consumption result to the public response, copying counters only on
        /// success.
        /// </summary>
        private ResourcesResponse ConsumeUnits_Internal(uint quantity, List<string> unitIDs, bool primary)
        {
            var consumeResponse = Consume(quantity, unitIDs, primary);

            if (consumeResponse.Type == ConsumptionResponse.Types.Error)
            {
                return new ResourcesResponse { Type = ResourcesResponse.Types.Error, Error = consumeResponse.Error };
            }

            return new ResourcesResponse
            {
                Type = ResourcesResponse.Types.Success,
                Consumed = consumeResponse.Consumed,
                Free = consumeResponse.Free,
                Total = consumeResponse.Total,
                Offline = consumeResponse.Offline,
            };
        }

        /// <summary>
        /// Releases units with product instance <paramref name="primary"/> (see Release).
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="primary"><c>true</c> when releases primary units, <c>false</c> otherwise</param>
        /// <returns>
        /// For failure <see cref="ResourcesResponse.Error" /> is set. Unit consumption <see cref="LicenseInfo" /> can be obtained afterwards if successful.
        /// </returns>
        public ResourcesResponse ReleaseUnits(uint quantity, bool primary)
        {
            AssertValidUnitInfoState(primary, "release");

            var unitInfo = primary ? _unitInfo.Primary : _unitInfo.Secondary.Value;
            Logger.Debug($"Releasing {quantity} {(primary ? "primary" : "secondary")} unit(s) ({unitInfo.Unit}) by quantity");

            // Release by quantity needs the same quantity flag as consumption by quantity.
            if ((unitInfo.ConsumptionType & UnitInfo.UnitConsumptionType.Quantity) == 0)
            {
                Logger.Error($"Unable to release unit(s) because consumption by quantity is not allowed for this unit.");
                return new ResourcesResponse {
                    Type = ResourcesResponse.Types.Error,
                    Error = $"Unable to release unit(s) because consumption by quantity is not allowed for this unit."};
            }

            lock (_licOperationLockObj)
            {
                return WithChannelClosing(() => { return ReleaseUnits_Internal(quantity, null, primary); });
            }
        }

        /// <summary>
        /// Releases units with product instance <paramref name="primary"/> (see Release).
        /// </summary>
        /// <param name="unitIDs">The unit IDs.</param>
        /// <param name="primary"><c>true</c> when releases primary units, <c>false</c> otherwise</param>
        /// <returns>
        /// For failure <see cref="ResourcesResponse.Error" /> is set. Unit consumption <see cref="LicenseInfo" /> can be obtained afterwards if successful.
        /// </returns>
        public ResourcesResponse ReleaseUnits(List<string> unitIDs, bool primary)
        {
            AssertValidUnitInfoState(primary, "release");

            var unitInfo = primary ? _unitInfo.Primary : _unitInfo.Secondary.Value;
            Logger.Debug($"Releasing {unitIDs.Count} {(primary ? "primary" : "secondary")} unit(s) ({unitInfo.Unit}) by unit IDs");

            // Release by IDs needs the unit-ID flag, checked the same way as for consumption.
            if ((unitInfo.ConsumptionType & UnitInfo.UnitConsumptionType.UnitId) == 0)
            {
                Logger.Error($"Unable to release unit(s) because consumption by unit IDs is not allowed for this unit.");
                return new ResourcesResponse
                {
                    Type = ResourcesResponse.Types.Error,
                    Error = $"Unable to release unit(s) because consumption by uint IDs is not allowed for this unit."
                };
            }

            lock (_licOperationLockObj)
            {
                return WithChannelClosing(() => { return ReleaseUnits_Internal((uint)unitIDs.Count, unitIDs, primary); });
            }
        }

        /// <summary>
        /// Maps the internal release result to the public response, copying counters only on
        /// success.
        /// </summary>
        private ResourcesResponse ReleaseUnits_Internal(uint quantity, List<string> unitIDs, bool primary)
        {
            var releaseResponse = Release(quantity, unitIDs, primary);
            if (releaseResponse.Type == ConsumptionResponse.Types.Error)
            {
                return new ResourcesResponse { Type = ResourcesResponse.Types.Error, Error = releaseResponse.Error };
            }

            return new ResourcesResponse
            {
                Type = ResourcesResponse.Types.Success,
                Consumed = releaseResponse.Consumed,
                Free = releaseResponse.Free,
                Total = releaseResponse.Total,
                Offline = releaseResponse.Offline,
            };
        }

        /// <summary>
        /// Activates the secondary slot without user interaction when the product defines a
        /// secondary unit, no secondary online identity exists, and the primary instance's license
        /// supplies secondary units. Returns true only when that reactivation succeeded.
        /// </summary>
        private bool SilentlyReactivateSecondaryIfNecessary(string displayName)
        {
            if (!_unitInfo.Secondary.HasValue)
            {
                Logger.Trace($"Skipping silent secondary reactivation because secondary unit is not defined.");
                return false;
            }

            if (!_licenseIdentity.HasIdentity_Secondary_Online)
            {
                Logger.Info($"Starting silent reactivation process.");
                // Asks the server which license or pool feeds the primary instance, using the
                // primary product session.
                var licensesResponse = GetProductInstanceLicense(true);
                if (licensesResponse.Type == GetProductInstanceLicenseResponse.Types.Success)
                {
                    // Reactivation is attempted only if some license has an item consuming the
                    // secondary unit.
                    if (licensesResponse.Licenses.Any(lic => lic.Item.Any(i => i.Product.UnitToConsume == _unitInfo.Secondary.Value.Unit)))
                    {
                        Logger.Trace($"Silently reactivating, (display name={displayName})");
                        // No identity and not fresh forces instance creation for the secondary
                        // slot, in silent mode using the primary session.
                        var outcome = Activate_PhaseTwo_Internal(licensesResponse.Id, licensesResponse.IsLicPool, displayName, false, false, false, true);

                        if (outcome.Type == ActivateResponse.Types.Success)
                        {
                            return true;
                        }
                        {
                            // This block follows a successful early return, so it runs only when
                            // the silent reactivation failed.
                            Logger.Error($"Unable to silently reactivate: '{outcome.Error}'. Please try again later.");
                        }
                    }
                }
                else
                {
                    Logger.Error($"Unable to obtain product instance licenses: '{licensesResponse.Error}'. Skipping silent secondary reactivation. Please try again later.");
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the subscription information: obtains from server and processes all license related information.
        /// If there are any subscription silent reactivation needs pending, then satisfy them.
        /// 
        /// First performs the following:
        /// <list type="bullet">
        /// <item>
        ///     <description>gets product instance permissions if necessary (see GetPermissions)</description>
        /// </item>
        /// <item>
        ///     <description>gets product instance consumption (see Consume)</description>
        /// </item>
        /// </list>
        /// then, if consumption and permissions are ok, performs any pending reactivations.
        /// </summary>
        /// <returns>
        /// The current license info.
        /// </returns>
        public LicenseInfo UpdateLicenseInfo(string displayName, Action silentReactivationCallback)
        {
            lock (_licOperationLockObj)
            {
                return WithChannelClosing(() => { return UpdateLicenseInfo_Internal(displayName, silentReactivationCallback); });
            }
        }

        /// <summary>
        /// Refreshes an online activation: permissions when they have expired, counters through a
        /// zero consumption, first for the primary slot then the secondary, then attempts silent
        /// secondary reactivation. Offline identities skip all of this.
        /// </summary>
        private LicenseInfo UpdateLicenseInfo_Internal(string displayName, Action silentReactivationCallback)
        {
            if (!_licenseIdentity.HasIdentity)
            {
                Logger.Error("Unable to update subscription information: No subscription identity.");
                throw new LicenseException($"Unable to update subscription information: No subscription identity.");
            }

            if (!_licenseIdentity.HasIdentity_Offline)
            {
                // 1. offline identity never expires
                if (!_licensePermissions.Permissions_Primary.Deactivated)
                {
                    // Permissions are fetched only after their expiry, while counters are
                    // refreshed on every call.
                    if (_licensePermissions.IsExpired(true))
                    {
                        Logger.Info("Updating subscription info (internal, primary permissions expired)");
                        var getPermissionsResponse = GetPermissions(true);
                        if (getPermissionsResponse.Type == GetPermissionsResponse.Types.Error)
                        {
                            throw new LicenseException($"Unable to update subscription information: {getPermissionsResponse.Error}");
                        }
                    }

                    // Checked again because the permission fetch can end in ReactivationNeeded,
                    // which marks the slot deactivated and makes further calls pointless.
                    if (!_licensePermissions.Permissions_Primary.Deactivated)
                    {
                        var consumeResponse_Primary = Consume(0, null, true);
                        if (consumeResponse_Primary.Type == ConsumptionResponse.Types.Error)
                        {
                            Logger.Error("Unable to update subscription information: {0}", consumeResponse_Primary.Error);
                            throw new LicenseException($"Unable to update subscription information: {consumeResponse_Primary.Error}");
                        }
                    }
                }

                // The secondary slot is refreshed only when it has an online identity, following
                // the same expiry and recheck rules as the primary.
                if (_licenseIdentity.HasIdentity_Secondary_Online)
                {
                    if (!_licensePermissions.Permissions_Secondary.Deactivated)
                    {
                        if (_licensePermissions.IsExpired(false))
                        {
                            Logger.Info("Updating subscription info (internal, secondary permissions expired)");
                            var getPermissionsResponse = GetPermissions(false);
                            if (getPermissionsResponse.Type == GetPermissionsResponse.Types.Error)
                            {
                                throw new LicenseException($"Unable to update subscription information: {getPermissionsResponse.Error}");
                            }
                        }

                        if (!_licensePermissions.Permissions_Secondary.Deactivated)
                        {
                            var consumeResponse_Secondary = Consume(0, null, false);
                            if (consumeResponse_Secondary.Type == ConsumptionResponse.Types.Error)
                            {
                                Logger.Error($"Unable to update subscription information (secondary): {consumeResponse_Secondary.Error}");
                                throw new LicenseException($"Unable to update subscription information (secondary): {consumeResponse_Secondary.Error}");
                            }
                        }
                    }
                }

                // Silent reactivation needs an active primary slot, since it relies on the primary
                // product session; the callback runs only when reactivation succeeded.
                if (!_licensePermissions.Permissions_Primary.Deactivated)
                {
                    if (SilentlyReactivateSecondaryIfNecessary(displayName))
                    {
                        silentReactivationCallback();
                    }
                }                
            }

            // Reads the public property, which takes the already held lock again.
            return LicenseInfo;
        }

        /// <summary>
        /// Gets the subscription information.
        /// </summary>
        /// <value>
        /// The subscription information.
        /// </value>
        /// <exception cref="WELVALIA.Core.Licensing.LicenseException">
        /// Unable to update subscription information: No subscription identity.
        /// </exception>
        public LicenseInfo LicenseInfo
        {
            get
            {
                // Logged before taking the lock; ToPublicString is used so secrets are not
                // written.
                Logger.Debug($"Subscription identity: {(_licenseIdentity.HasIdentity ? _licenseIdentity.ToPublicString() : "<empty>")}");

                lock (_licOperationLockObj)
                {
                    if (_licenseIdentity.HasIdentity)
                    {
                        // Returns the current primary and secondary permission objects along with
                        // the trace id and the current ECP3Time.
                        return new LicenseInfo
                        {
                            ProductInstance_Primary = _licensePermissions.Permissions_Primary,
                            ProductInstance_Secondary = _licensePermissions.Permissions_Secondary,
                            UpdatedAt = ECP3Time.Now,
                            ApplicationCode = _productLicInfo.ApplicationCode,
                            TraceID = TraceID
                        };
                    }
                    // Throws when no identity is held, so callers must activate or set an identity
                    // first.
                    throw new LicenseException($"Unable to update subscription information: No subscription identity.");
                }
            }
        }

        /// <summary>
        /// Notifies the server about the upgrade to the new version of the product (see UpdateProductInstance).
        /// </summary>
        /// <returns>For failure <see cref="NotifyOnUpgradeResponse.Error" /> is set. Success otherwise.</returns>
        public NotifyOnUpgradeResponse NotifyOnUpgrade(string displayName)
        {
            Logger.Debug("Notifying about upgrade (display name={0})", displayName);
            lock (_licOperationLockObj)
            {
                // Offline activations have no server instance to update and report success
                // directly.
                if (!_licenseIdentity.HasIdentity_Offline)
                {
                    return WithChannelClosing(() => { return NotifyOnUpgrade_Internal(displayName); });
                }
                Logger.Debug($"Skipping notifying about upgrade - offline.");
                return new NotifyOnUpgradeResponse { Type = NotifyOnUpgradeResponse.Types.Success };
            }
        }

        private NotifyOnUpgradeResponse NotifyOnUpgrade_Internal(string displayName)
        {
            Logger.Debug("Notifying about upgrade (internal)");

            // The primary instance is updated first; a failure stops before the secondary is
            // updated.
            var updateProductInstanceResponse = Update(true, displayName);
            if (updateProductInstanceResponse.Type == ExpirableResponseBase.Types.Error)
            {
                return new NotifyOnUpgradeResponse { Type = NotifyOnUpgradeResponse.Types.Error, Error = updateProductInstanceResponse.Error };
            }

            if (_licenseIdentity.HasIdentity_Secondary_Online)
            {
                var updateProductInstanceResponseSecondary = Update(false, displayName); 
                if (updateProductInstanceResponseSecondary.Type == ExpirableResponseBase.Types.Error)
                {
                    return new NotifyOnUpgradeResponse { Type = NotifyOnUpgradeResponse.Types.Error, Error = updateProductInstanceResponseSecondary.Error };
                }
            }
            return new NotifyOnUpgradeResponse { Type = NotifyOnUpgradeResponse.Types.Success };
        }

        /// <summary>
        /// Gets the license identity that consists of subscription identities (Assigner, Product, Secondary Product, File).
        /// </summary>
        /// <value>
        /// The license identity.
        /// </value>
        public LicenseIdentity LicenseIdentity
        {
            get
            {
                lock (_licOperationLockObj)
                {
                    // Returns the handler's own identity object, or null when it holds no
                    // identity; changes made by the caller affect the handler.
                    return _licenseIdentity.HasIdentity ? _licenseIdentity : null;
                }
            }
        }
        
        /// <summary>
        /// Sets the license identity, normally previously saved via LicenseIdentity property.
        /// </summary>
        /// <param name="licenseIdentity">The license identity.</param>
        /// <exception cref="WELVALIA.Core.Licensing.LicenseException">
        /// Subscription identity cannot be overridden.
        /// or
        /// Unable to completize incomplete product instance, error {createSessionResponse.Error}.
        /// </exception>
        public void SetLicenseIdentity(LicenseIdentity licenseIdentity, List<string> offlineFeatures, bool shouldNotFailOnSecondary = false)
        {
            // Installs a saved identity, then completes product identities that carry base data
            // but no full identity by verifying them to obtain fresh sessions.
            lock (_licOperationLockObj)
            {
                // An existing identity cannot be replaced; deactivate first.
                if ((_licenseIdentity != null) && _licenseIdentity.HasIdentity)
                {
                    Logger.Error($"Subscription identity cannot be overridden.");
                    throw new LicenseException($"Subscription identity cannot be overridden.");
                }

                _licenseIdentity = licenseIdentity;

                // The primary slot needs completion when it reports base data but not a full
                // identity; a failed verification throws LicenseException.
                if (!_licenseIdentity.ProductIdentity.HasIdentity && _licenseIdentity.ProductIdentity.HasIdentity_Base)
                {
                    var verifyResponse = CreateSessionAndVerify_Internal(new Pelvefen.Iam.VerifyRequest
                    {
                        Authenticators = new Pelvefen.Iam.Authenticators
                        {
                            EnrolledProductInstance = new Pelvefen.Iam.Authenticators.Types.ProductInstance
                            {
                                Id = _licenseIdentity.ProductIdentity.InstanceId,
                                Secret = _licenseIdentity.ProductIdentity.Secret,
                            },
                        },
                    },
                    true,
                    true);
                    
                    if (verifyResponse.Type == VerifyResponse.Types.Error)
                    {
                        throw new LicenseException($"Unable to completize incomplete primary product instance, error {verifyResponse.Error}.");
                    }
                }

                if (!_licenseIdentity.Secondary_ProductIdentity.HasIdentity && _licenseIdentity.Secondary_ProductIdentity.HasIdentity_Base)
                {
                    var verifyResponse = CreateSessionAndVerify_Internal(new Pelvefen.Iam.VerifyRequest
                    {
                        Authenticators = new Pelvefen.Iam.Authenticators
                        {
                            EnrolledProductInstance = new Pelvefen.Iam.Authenticators.Types.ProductInstance
                            {
                                Id = _licenseIdentity.Secondary_ProductIdentity.InstanceId,
                                Secret = _licenseIdentity.Secondary_ProductIdentity.Secret,
                            },
                        },
                    },
                    true,
                    false);
                    
                    if (verifyResponse.Type == VerifyResponse.Types.Error)
                    {
                        // With shouldNotFailOnSecondary a failed secondary completion is only
                        // logged and the primary identity remains usable.
                        if (shouldNotFailOnSecondary == true)
                        {
                            Logger.Error($"Unable to completize incomplete secondary product instance, error {verifyResponse.Error}.");
                        } 
                        else 
                        {
                            throw new LicenseException($"Unable to completize incomplete secondary product instance, error {verifyResponse.Error}.");
                        }
                    }
                }

                // Set permissions from cache (if valid)
                if (_licenseIdentity.HasIdentity_Offline)
                {
                    // Offline permissions are rebuilt from the stored file with zero consumption
                    // and no overusage functions; InitOfflineConsumption restores the counts
                    // afterwards.
                    _licensePermissions.FromOffline(_licenseIdentity.OfflineIdentity, 0, 0, null, null, offlineFeatures);
                }
            }
        }

        /// <summary>
        /// Initializes the units consumption for offline case, must be called after SetLicenseIdentity (that reads offline file).
        /// </summary>
        /// <param name="units">The units.</param>
        /// <param name="primary"><c>true</c> when sets primary units, <c>false</c> otherwise</param>
        public void InitOfflineConsumption(LicenseResource units, bool primary)
        {
            // Restores saved offline consumption into the slot's permissions; without an offline
            // identity it only logs a warning.
            lock (_licOperationLockObj)
            {
                if (_licenseIdentity.HasIdentity_Offline)
                {
                    var resource = primary ? _licensePermissions.Permissions_Primary.Resource : _licensePermissions.Permissions_Secondary.Resource;
                    // Free is Total minus Consumed, clamped at 0: Total 10 and Consumed 4 give
                    // Free 6, Consumed 12 gives Free 0; Total and Offline are kept from the
                    // current resource.
                    _licensePermissions.FromConsume(new Edf.Licensing.License.Types.Units()
                    {
                        Consumed = units.Consumed,
                        Free = (uint)(resource.Total > units.Consumed ? (int)(resource.Total - units.Consumed) : 0),
                        Offline = resource.Offline,
                        Total = resource.Total,
                    }, (int)units.Consumed, primary);
                }
                else
                {
                    Logger.Warn($"Not setting offline {(primary ? "primary" : "secondary")} unit(s) ({(primary ? _unitInfo.Primary.Unit.ToString() :
                                                                                                                   (!_unitInfo.Secondary.HasValue ? "<not specified>" : _unitInfo.Secondary.Value.Unit.ToString()))          }) consumption because not offline.");
                }
            }
        }


        /// <summary>
        /// Flags which of the product's units a license provides: items consuming the primary unit
        /// add Primary, items consuming the secondary unit add Secondary, so a license with both
        /// gives Primary|Secondary and one with neither gives 0.
        /// </summary>
        private LicenseUnitType GetLicenseType(Edf.Licensing.License license)
        {
            LicenseUnitType licenseType = 0;
            foreach (var item in license.Item)
            {
                if (item.Product.UnitToConsume == _unitInfo.Primary.Unit)
                {
                    licenseType |= LicenseUnitType.Primary;
                }
                else if (_unitInfo.Secondary.HasValue)
                {
                    if (item.Product.UnitToConsume == _unitInfo.Secondary.Value.Unit)
                    {
                        licenseType |= LicenseUnitType.Secondary;
                    }
                }
            }
            return licenseType;
        }

        /// <summary>
        /// Union of all license unit types in a pool; an empty pool gives 0.
        /// </summary>
        private static LicenseUnitType GetLicensePoolType(LicensePoolExtended licensePool)
        {
            LicenseUnitType licenseType = 0;
            foreach (var license in licensePool.Licenses)
            {
                licenseType |= license.UnitType;
            }
            return licenseType;
        }

        /// <summary>
        /// Throws unless the call concerns an enrolled product with a known slot, guarding code
        /// that dereferences primary.Value.
        /// </summary>
        private void AssertValidActivationState(bool enrolledProduct, bool? primary)
        {
            if (!enrolledProduct || !primary.HasValue)
            {
                throw new LicenseException($"Invalid activation state: enrolled product: {enrolledProduct}, primary value: {primary.HasValue}.");
            }
        }

        /// <summary>
        /// Throws when the secondary slot is used but no secondary product code is configured.
        /// </summary>
        private void AssertValidProductLicInfoState(IProductLicInfo productLicInfo, bool primary)
        {
            if (!primary)
            {
                if (!productLicInfo.ProductCode_Secondary.HasValue)
                {
                    throw new LicenseException($"Invalid product subscription info state: missing secondary product code.");
                }
            }
        }

        /// <summary>
        /// Applies a verification result: Success stores tokens and ids in the slot chosen by
        /// enrolledProduct and primary; ActionRequired becomes ReactivationNeeded or
        /// RegistrationNeeded; NotSuccessful becomes an Error; any other case throws.
        /// </summary>
        private VerifyResponse ProcessVerifyResponse(Pelvefen.Iam.VerifyResponse verifyResponse, bool enrolledProduct, bool? primary)
        {
            if (verifyResponse.VerifyResponseTypeCase == Pelvefen.Iam.VerifyResponse.VerifyResponseTypeOneofCase.Success)
            {
                // Non-enrolled verifications store into the assigner slot; enrolled ones need a
                // non-null primary.
                if (!enrolledProduct)
                {
                    _licenseIdentity.AssignerIdentity.IdentityToken = verifyResponse.Success.IdentityToken;
                    _licenseIdentity.AssignerIdentity.RefreshToken = verifyResponse.Success.RefreshToken;
                }
                else if (primary.Value)
                {
                    _licenseIdentity.ProductIdentity.IdentityToken = verifyResponse.Success.IdentityToken;
                    _licenseIdentity.ProductIdentity.RefreshToken = verifyResponse.Success.RefreshToken;
                }
                else
                {
                    _licenseIdentity.Secondary_ProductIdentity.IdentityToken = verifyResponse.Success.IdentityToken;
                    _licenseIdentity.Secondary_ProductIdentity.RefreshToken = verifyResponse.Success.RefreshToken;
                }

                // The answer names exactly one identity: an assigner id, or a product instance id
                // that is allowed only for enrolled verifications.
                if (verifyResponse.Success.IdentityCase == Pelvefen.Iam.VerifyResponse.Types.Success.IdentityOneofCase.AssignerId)
                {
                    _licenseIdentity.AssignerIdentity.Id = verifyResponse.Success.AssignerId;
                }
                else if (verifyResponse.Success.IdentityCase == Pelvefen.Iam.VerifyResponse.Types.Success.IdentityOneofCase.ProductInstanceId)
                {
                    AssertValidActivationState(enrolledProduct, primary);
                    if (primary.Value)
                    {
                        _licenseIdentity.ProductIdentity.InstanceId = verifyResponse.Success.ProductInstanceId;
                    }
                    else
                    {
                        _licenseIdentity.Secondary_ProductIdentity.InstanceId = verifyResponse.Success.ProductInstanceId;
                    }
                }
                else
                {
                    Logger.Error($"Invalid verify identity case '{verifyResponse.Success.IdentityCase}' in response.");
                    throw new LicenseException("Invalid verify identity case in response.");
                }
                return new VerifyResponse { Type = VerifyResponse.Types.Success };
            }
            else if (verifyResponse.VerifyResponseTypeCase == Pelvefen.Iam.VerifyResponse.VerifyResponseTypeOneofCase.ActionRequired)
            {
                // A delete request removes the slot's local product identity and asks for
                // reactivation; a reassign request asks for reactivation without local changes.
                if (verifyResponse.ActionRequired.ProductInstanceDelete)
                {
                    AssertValidActivationState(enrolledProduct, primary);
                    if (primary.Value)
                    {
                        _licenseIdentity.ProductIdentity.Delete();
                    }
                    else
                    {
                        _licenseIdentity.Secondary_ProductIdentity.Delete();
                    }
                    return new VerifyResponse { Type = VerifyResponse.Types.ReactivationNeeded };
                }
                else if (verifyResponse.ActionRequired.ProductInstanceReassign)
                {
                    return new VerifyResponse { Type = VerifyResponse.Types.ReactivationNeeded };
                }
                // Any other action is registration: the assigner tokens from the answer are kept
                // and the server's attribute definitions are returned.
                _licenseIdentity.AssignerIdentity.IdentityToken = verifyResponse.ActionRequired.IdentityToken;
                _licenseIdentity.AssignerIdentity.RefreshToken = verifyResponse.ActionRequired.RefreshToken;

                return new VerifyResponse
                {
                    Type = VerifyResponse.Types.RegistrationNeeded,
                    RegistrationAttributes = verifyResponse.ActionRequired.CreateRequirement.RegAttrDef.ToList(),
                };
            }
            else if (verifyResponse.VerifyResponseTypeCase == Pelvefen.Iam.VerifyResponse.VerifyResponseTypeOneofCase.NotSuccessful)
            {
                // NotAuthorized stays false so the expiry wrapper does not try to open a new
                // session for a failed verification.
                return new VerifyResponse { Type = VerifyResponse.Types.Error, NotAuthorized = false, Error = $"Not successful" };
            }
            Logger.Error($"Invalid verify response '{verifyResponse.VerifyResponseTypeCase}'.");
            // An unknown result case throws LicenseException rather than guessing an outcome.
            throw new LicenseException("Invalid verify response.");
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed channel is released; it is shut down and the cached clients are
            // dropped.
            if (disposing)
            {
                CloseChannel();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released everything, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
