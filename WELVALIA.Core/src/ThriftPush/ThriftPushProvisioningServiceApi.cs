/*
 * Implements the push provisioning API against a Thrift PushService whose endpoint is the host URI
 * with "/PushService" appended. Authenticated operations go through the inherited
 * WithAuthenticatedClient, which passes a client and a session ID to its callback. The push call
 * then runs either through the inherited WithThriftClient or through this class's own cached path.
 * The cached path keeps one transport, protocol and client in instance fields under a static lock
 * and reuses them while callers pass holdConnection true; CloseConnection releases them. Ping
 * calls the push service without a session.
 */
using System;
using WELVALIA.Core.Push;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Thrift.Api;
using Newtonsoft.Json;
using NLog;
using Thrift.Protocol;
using Thrift.Transport;

namespace WELVALIA.Core.ThriftPush
{
    public class ThriftPushProvisioningServiceApi : ThriftProvisioningServiceBase, IPushProvisioningServiceApi
    {
        private TTransport _transport;
        private TProtocol _protocol;
        private PushService.Client _client;

        protected readonly Uri _pushServiceApi;
        

        /// <summary>
        /// Hides the base class's lock with a static one of its own, so the cached transport fields
        /// of every instance of this class share one guard object.
        /// </summary>
        private static new readonly object _thriftTransportLock = new object();

        public ThriftPushProvisioningServiceApi(string host, ProvisioningSessionProvider provisioningSessionProvider)
            : base(host, provisioningSessionProvider)
        {
            _transport = null;
            _client = null;
            _protocol = null;
            _pushServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "PushService");
        }

        public ThriftPushProvisioningServiceApi(string host, ProvisioningSessionProvider provisioningSessionProvider, int connectTimeout)
            : base(host, provisioningSessionProvider, connectTimeout)
        {
            _transport = null;
            _client = null;
            _protocol = null;
            _pushServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "PushService");
        }

        /// <summary>
        /// Uncached path: each call goes through the inherited WithThriftClient and never touches
        /// the cached fields.
        /// </summary>
        protected T WithPushService<T>(Func<PushService.Client, T> f)
        {
            return WithThriftClient(_pushServiceApi, (protocol) => new PushService.Client(protocol), f);
        }

        public PhoneMessages2 GetPhoneMessages2(bool holdConnection)
        {
            Logger.Trace("Requesting phone messages (v2)");

            try
            {
                // The session comes from the inherited helper, then the push call runs on the
                // cached transport; the client passed to the outer lambda is not used. Failures
                // are traced and rethrown rather than turned into a default result.
                return WithAuthenticatedClient((client, sessionId) => WithCachedPushService((provisioning) => provisioning.getPhoneMessages2(sessionId), holdConnection));
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Unable to get phone messages.");
                throw;
            }
        }

        public bool SendPushNotification(string phoneNumber, string message, string challenge, string userId)
        {
            Logger.Trace("Sending push notification to {0}", phoneNumber);

            try
            {
                // Uses the uncached push client, so no connection is held; any failure becomes
                // false.
                return WithAuthenticatedClient((client, sessionId) => WithPushService((provisioning) => provisioning.sendPushNotification(sessionId, phoneNumber, message, challenge, userId)));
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
                var pingData = Guid.NewGuid().ToString();
                // No session is needed; only an exact echo of the fresh GUID counts as success.
                var pingResponse = WithPushService((provisioning) => provisioning.ping(pingData));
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

        private T WithCachedPushService<T>(Func<PushService.Client, T> f, bool holdConnection)
        {
            return WithCachedPushService(_pushServiceApi, (protocol) => new PushService.Client(protocol), f, holdConnection);
        }

        /// <summary>
        /// When holdConnection is false, a new transport is opened, f runs, and the transport is
        /// closed in finally even if f throws. When true, the open transport from an earlier held
        /// call is reused, or a new one is opened if none is usable. Everything runs under the
        /// lock.
        /// </summary>
        private TFunctionResult WithCachedPushService<TFunctionResult>(Uri apiUri, Func<TProtocol, PushService.Client> clientCreator, Func<PushService.Client, TFunctionResult> f, bool holdConnection)
        {
            lock (_thriftTransportLock)
            {
                if (!holdConnection || _transport == null || !_transport.IsOpen)
                {
                    Logger.Debug("Opening cached thrift client at {0}", apiUri);
                    var transport = new THttpClient(apiUri);
                    if (_connectTimeout.HasValue)
                    {
                        transport.ConnectTimeout = _connectTimeout.Value;
                    }
                    // The fields are assigned before Open, so a failed Open leaves an unopened
                    // transport that the next call replaces.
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
        /// Releases a transport kept by GetPhoneMessages2 with holdConnection true; the uncached
        /// path is unaffected.
        /// </summary>
        public void CloseConnection()
        {
            lock (_thriftTransportLock)
            {
                if (_transport != null && _transport.IsOpen)
                {
                    Logger.Debug("Closing cached thrift client");
                    _transport.Close();
                    _transport = null;
                }
            }
        }
    }
}
