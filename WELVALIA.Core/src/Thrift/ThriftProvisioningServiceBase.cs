/*
 * Opens a new Thrift binary-protocol connection over HTTP for each call, runs the caller's
 * function with the generated client, and closes the transport afterwards. The two endpoint URIs
 * come from one host string. WithClientService and WithLicensingService choose the endpoint.
 * WithAuthenticatedClient builds on WithClientService: it fetches a session ID from the shared
 * ProvisioningSessionProvider and, on SessionInvalid, retries once on the same connection with a
 * newly created session.
 */
using System;
using System.Linq;
using System.Reflection;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;
using Thrift.Protocol;
using Thrift.Transport;
using ClientClient = WELVALIA.Core.Thrift.Api.ClientService.Client;
using LicensingClient = WELVALIA.Core.Thrift.Api.LicensingService.Client;

namespace WELVALIA.Core.Thrift
{
    public class ThriftProvisioningServiceBase
    {
        private readonly Uri _clientServiceApi;
        private readonly Uri _licensingServiceApi;
        /// <summary>
        /// Stays None unless the timeout constructor runs; while None, THttpClient keeps its own
        /// default connect timeout.
        /// </summary>
        protected readonly Option<int> _connectTimeout = new None<int>();
        private readonly ProvisioningSessionProvider _sessionProvider;
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected ThriftProvisioningServiceBase(string host, ProvisioningSessionProvider sessionProvider)
        {
            _sessionProvider = sessionProvider;

            // The slash check avoids a doubled or missing separator: both "host/api" and
            // "host/api/" give "host/api/ClientService".
            _clientServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "ClientService");
            _licensingServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "LicensingService");

            Initializations.EnsureNewSecurityProtocolsEnabled();
        }

        protected ThriftProvisioningServiceBase(string host, ProvisioningSessionProvider sessionProvider, int connectTimeout)
            : this(host, sessionProvider)
        {
            _connectTimeout = new Some<int>(connectTimeout);
        }

        protected TFunctionResult WithThriftClient<TThriftClient, TFunctionResult>(Uri apiUri, Func<TProtocol, TThriftClient> clientCreator, Func<TThriftClient, TFunctionResult> f)
        {
            Logger.Debug("Opening thrift client at {0}", apiUri);
            var thttpClient = new THttpClient(apiUri);
            if (_connectTimeout.HasValue)
            {
                thttpClient.ConnectTimeout = _connectTimeout.Value;
            }
            var httpClient = (TTransport)thttpClient;
            
            TProtocol protocol = new TBinaryProtocol(httpClient);
            var client = clientCreator(protocol);

            httpClient.Open();
            // Close sits in finally, so the transport is closed even when f throws, and the
            // exception still reaches the caller.
            try
            {
                return f(client);
            }
            finally
            {
                httpClient.Close();
            }
        }

        protected T WithClientService<T>(Func<ClientClient, T> f)
        {
            return WithThriftClient(_clientServiceApi, p => new ClientClient(p), f);         
        }

        protected T WithLicensingService<T>(Func<LicensingClient, T> f)
        {
            return WithThriftClient(_licensingServiceApi, p => new LicensingClient(p), f);
        }

        /// <summary>
        /// f can run twice: first with the remembered session and then, after SessionInvalid, with
        /// a new one. Any work f did before the exception is then repeated, and a second
        /// SessionInvalid is not caught.
        /// </summary>
        protected T WithAuthenticatedClient<T>(Func<ClientClient, string, T> f)
        {
            return WithClientService(client =>
            {
                try
                {
                    return f(client, _sessionProvider.GetSessionId(client, false));
                }
                catch (SessionInvalid)
                {
                    Logger.Trace("Session is invalid, will be recreated");
                    return f(client, _sessionProvider.GetSessionId(client, true));
                }                
            });
        }

        protected string GetServerVersion()
        {
            // Single throws when the assembly carries no informational version attribute.
            return ((AssemblyInformationalVersionAttribute)Assembly
                .GetExecutingAssembly()
                .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true)
                .Single())
                .InformationalVersion;
        }
    }
}
