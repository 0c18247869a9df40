/*
 * Implements the push provisioning API against a Thrift ProvisioningService, reached over HTTP at
 * the host URI given to the constructor. Authenticated operations go through WithSessionKey, which
 * loads the stored provisioning credentials and passes their ApiKey as the session argument. They
 * then go through WithProvisioningService, which opens a THttpClient with a binary protocol, runs
 * the call and closes the transport unless holdConnection is true. Ping uses
 * WithProvisioningService directly and needs no credentials. A static lock guards the transport
 * fields, and CloseConnection releases a connection held open by an earlier call.
 */
using System;
using WELVALIA.Core.Push;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Core.ThriftPush.MockupApi;
using WELVALIA.Services.Interfaces.Exceptions;
using Newtonsoft.Json;
using NLog;
using Thrift.Protocol;
using Thrift.Transport;
using WELVALIA.Core.Licensing;
using Thrift;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.ThriftPush
{
    // Declared here, not at the top, so it wins over the class WELVALIA.Core.ProvisioningService.
    using ProvisioningService = MockupApi.ProvisioningService;

    public class ThriftMockupPushProvisioningServiceApi : IPushProvisioningServiceApi
    {
        /// <summary>
        /// Source of the provisioning credentials whose ApiKey is sent with each authenticated
        /// call.
        /// </summary>
        private readonly ILicensingServiceCredentialStorage _credentialStorage;
        private readonly Uri _provisioningServiceApi;
        /// <summary>
        /// None leaves the THttpClient's own connect timeout in place; only the three-argument
        /// constructor sets a value.
        /// </summary>
        private readonly Option<int> _connectTimeout = new None<int>();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so transport use is serialized across every instance, although each instance has
        /// its own transport fields.
        /// </summary>
        private static readonly object _thriftTransportLock = new object();

        /// <summary>
        /// Kept between calls only after a call with holdConnection true; otherwise null once each
        /// call finishes.
        /// </summary>
        private TTransport _transport;
        private TProtocol _protocol;
        private ProvisioningService.Client _client;


        public ThriftMockupPushProvisioningServiceApi(string host, ILicensingServiceCredentialStorage credentialStorage)
        {
            _credentialStorage = credentialStorage;
            // The host is used as the endpoint URI as given, with no path appended; a malformed
            // URI throws here.
            _provisioningServiceApi = new Uri(host);
            _transport = null;
            _protocol = null;
            _client = null;
        }

        public ThriftMockupPushProvisioningServiceApi(string host, ILicensingServiceCredentialStorage credentialStorage, int connectTimeout)
            : this(host, credentialStorage)
        {
            _connectTimeout = new Some<int>(connectTimeout);
        }

        public PhoneMessages2 GetPhoneMessages2(bool holdConnection)
        {
            Logger.Trace("Requesting phone messages (v2)");
            // Not supported in this implementation; the trace is logged before the exception is
            // thrown.
            throw new System.NotImplementedException("GetPhoneMessages2");
        }

        public WELVALIA.Core.Thrift.Api.PhoneMessages GetPhoneMessages(bool holdConnection)
        {
            Logger.Trace("Requesting phone messages");
            // Throws WelvaliaLicenseNotActivatedException if no provisioning credentials are
            // stored; unlike the other operations, errors here are not caught.
            var phoneMessages = WithSessionKey(
                (provisioning, sessionId) => provisioning.GetPhoneMessages(sessionId),
                holdConnection);

            // A JSON round trip maps the mockup result onto the shared API type by matching
            // property names; members with no matching name keep their defaults.
            var json = JsonConvert.SerializeObject(phoneMessages);
            return JsonConvert.DeserializeObject<WELVALIA.Core.Thrift.Api.PhoneMessages>(json);
        }

        public bool SendPushNotification(string phoneNumber, string message, string challenge, string userId)
        {
            Logger.Trace("Sending push notification to {0}", phoneNumber);

            try
            {
                // The connection is always closed afterwards, and any exception, including a
                // missing license, becomes a false result.
                return WithSessionKey(
                    (provisioning, sessionId) =>
                        provisioning.SendPushNotification(sessionId, phoneNumber, message, challenge, userId),
                    false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during sending the push notification.");
                return false;
            }
        }

        public bool Ping()
        {
            Logger.Trace("Attempting to ping push provisioning server...");

            try
            {
                // A fresh GUID on each call means only an exact echo of this request counts as
                // success.
                var pingData = Guid.NewGuid().ToString();
                var pingResponse = WithProvisioningService(
                    (provisioning) =>
                        provisioning.Ping(pingData),
                    false);
                if (pingResponse != pingData)
                {
                    Logger.Error("Ping did not echo input value; expected: '{0}'; got: '{1}'.", pingData, pingResponse ?? "NULL");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during ping.");
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no open transport is held.
        /// </summary>
        public void CloseConnection()
        {
            lock (_thriftTransportLock)
            {
                if (_transport != null && _transport.IsOpen)
                {
                    _transport.Close();
                    _transport = null;
                }
            }
        }

        private T WithProvisioningService<T>(Func<ProvisioningService.Client, T> f, bool holdConnection)
        {
            return WithProvisioningService(_provisioningServiceApi,
                (protocol) => new ProvisioningService.Client(protocol), f, holdConnection);
        }

        /// <summary>
        /// With holdConnection false, a new transport is opened before f and closed in finally,
        /// even if f throws. With true, an open transport from an earlier held call is reused, and
        /// a new one is created only if none exists or it is closed. The lock spans opening, the
        /// call and closing, so two calls never use the client at the same time.
        /// </summary>
        private TFunctionResult WithProvisioningService<TFunctionResult>(Uri apiUri, Func<TProtocol, ProvisioningService.Client> clientCreator, Func<ProvisioningService.Client, TFunctionResult> f, bool holdConnection)
        {
            lock (_thriftTransportLock)
            {
                if (!holdConnection || _transport == null || !_transport.IsOpen)
                {
                    Logger.Debug("Opening thrift client at {0}", apiUri);
                    var transport = new THttpClient(apiUri);
                    if (_connectTimeout.HasValue)
                    {
                        transport.ConnectTimeout = _connectTimeout.Value;
                    }
                    // The fields are assigned before Open, so if Open throws they keep the
                    // unopened transport, and the next call sees IsOpen false and creates a new
                    // one.
                    _transport = transport;
                    _protocol = new TBinaryProtocol(_transport);
                    _client = clientCreator(_protocol);

                    _transport.Open();
                }

                try
                {
                    return f(_client);
                }
                finally
                {
                    //keep the transport open only if the caller requested to hold the connection
                    //  because it is likely that they will use it again, otherwise
                    //  close the connection in order to free server resources.
                    if (!holdConnection)
                    {
                        _transport.Close();
                        _transport = null;
                    }
                }
            }
        }

        /// <summary>
        /// Credentials are read once per call, outside the lock; the lambda only supplies their
        /// ApiKey as the second argument to f.
        /// </summary>
        private T WithSessionKey<T>(Func<ProvisioningService.Client, string, T> f, bool holdConnection)
        {
            // Credentials are loaded before any connection is opened. Without them,
            // WelvaliaLicenseNotActivatedException is thrown and no transport is touched.
            var serverId = _credentialStorage.Load_Provisioning()
                .GetOrElseThrow<WelvaliaLicenseNotActivatedException>();

            return WithProvisioningService((provisioning) =>
            {
                var apiKey = serverId.ApiKey;
                return f(provisioning, apiKey);
            }, holdConnection);
        }
    }

}
