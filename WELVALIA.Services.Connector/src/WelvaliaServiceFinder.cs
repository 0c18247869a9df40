/*
 * Finds an API server through a DNS helper chosen by configuration, checks that it is compatible,
 * and builds WCF channel factories for the API contracts over net.tcp or web HTTP. FindService
 * gets the base URI from FindWelvaliaServerAddress, which caches in _welvaliaServerAddress the
 * first SRV target that passes TestServer. It then appends the contract's relative endpoint and
 * builds a factory for the integration mode. TestServer calls Discover through GetServerVersion,
 * which uses the same factory code. GetServersHealth queries every SRV record in parallel and does
 * not touch the cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using ARSoft.Tools.Net.Dns;
using WELVALIA.Constants;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Connector.Inspecting;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network.Dns;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class WelvaliaServiceFinder
    {
        /// <summary>
        /// Relative paths appended to the net.tcp base URI. Only TCP has an entry for the old
        /// IDiscoveryService contract, which GetServerVersion falls back to.
        /// </summary>
        private static readonly Dictionary<Type, string> ServiceRelativeEndpointMap_Tcp = new Dictionary<Type, string>
        {
            { typeof(IApiService_Public), "ApiService_Public" },
            { typeof(IApiService_Authentication), "ApiService_Authentication" },
            { typeof(IApiService_Management), "ApiService_Management" },
            { typeof(IDiscoveryService), "DiscoveryService" }
        };
        /// <summary>
        /// HTTP paths per contract. The public API maps to an empty string, so its URL is the base
        /// URI itself, ending in a slash.
        /// </summary>
        private static readonly Dictionary<Type, string> ServiceRelativeEndpointMap_Http = new Dictionary<Type, string>
        {
            { typeof(IApiService_Public), "" },
            { typeof(IApiService_Authentication), "auth/v2" },
            { typeof(IApiService_Management), "manage/v2" }
        };

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The configuration is kept by reference and read on each call, for example
        /// IntegrationMode. Later changes to the object affect later calls, except the DNS helper
        /// chosen in the constructor.
        /// </summary>
        private ConnectionConfig.Config _connectionConfig;

        private IDnsHelper _dnsHelper;
        /// <summary>
        /// The last server that passed TestServer during a lookup. It stays null until the first
        /// successful lookup and is replaced only when a new lookup succeeds.
        /// </summary>
        private HostnameAndPort _welvaliaServerAddress;

        /// <summary>
        /// Assembly version used as compatibility version in <see cref="Discover"/> operation.
        /// </summary>
        private static Version _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Uses a live DnsHelper when UseDnsForAddress is set, and otherwise a ConstDnsHelper
        /// seeded with the configured server addresses. Every later SRV lookup goes through this
        /// choice.
        /// </summary>
        public WelvaliaServiceFinder(ConnectionConfig.Config config)
        {
            Initializations.EnsureNewSecurityProtocolsEnabled();

            _connectionConfig = config;

            if (_connectionConfig.UseDnsForAddress.Value)
            {
                _dnsHelper = new DnsHelper();
            }
            else
            {
                _dnsHelper = new ConstDnsHelper(_connectionConfig.AuthenticationServerAddresses);
            }
        }

        /// <summary>
        /// refreshDiscovery forces a new SRV scan, and forceTest re-tests a cached server. A new
        /// factory is built on each call. Example: in TCP mode with a cached server, a management
        /// contract gets the cached base URI followed by ApiService_Management.
        /// </summary>
        public ChannelFactory<TService> FindService<TService>(bool refreshDiscovery, bool forceTest)
        {
            var serverUri = FindWelvaliaServerAddress(refreshDiscovery, forceTest);
            // The base URI always ends in a slash, so the relative endpoint can be appended
            // directly.
            var url = serverUri + GetServiceRelativeEndpoint(typeof(TService));
            return ConnectToService<TService>(url);
        }

        /// <summary>
        /// Both the factory type and the URL format depend on IntegrationMode. A mode other than
        /// Tcp or Http throws a plain Exception.
        /// </summary>
        private ChannelFactory<TService> ConnectToService<TService>(string url)
        {
            switch (_connectionConfig.IntegrationMode.Value)
            {
                case IntegrationMode.Tcp:
                    return CreateChannelFactory_Tcp<TService>(url);
                case IntegrationMode.Http:
                    return CreateChannelFactory_Http<TService>(url);
                default:
                    throw new Exception($"Unhandled mode: {_connectionConfig.IntegrationMode}");
            }
        }

        private ChannelFactory<TService> CreateChannelFactory_Tcp<TService>(string url)
        {
            Logger.Trace("(TCP) Connecting to {0} on  {1}.", typeof(TService), url);

            ChannelFactory<TService> factory;
            // Timeouts come from BindingConfig. The HTTP factory applies the same two values.
            var binding = new NetTcpBinding
            {
                SendTimeout = BindingConfig.AlrilixClientTimeout,
                OpenTimeout = BindingConfig.AlrilixOpenTimeout
            };

            // Management contracts, and any contract deriving from them, get the larger receive
            // and buffer limits. Every other contract gets only the smaller receive limit.
            if (typeof(IApiService_Management).IsAssignableFrom(typeof(TService)))
            {
                Logger.Trace("Increasing quotas for {0} on {1}.", typeof(TService), url);

                var quotas = new XmlDictionaryReaderQuotas();
                quotas.MaxStringContentLength = int.MaxValue;
                // The binding's reader quotas are replaced through reflection by a fresh quota
                // object. Only MaxStringContentLength is raised in it; the other limits keep the
                // XmlDictionaryReaderQuotas defaults.
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

                binding.MaxReceivedMessageSize = 134217728;
                binding.MaxBufferSize = 134217728;
            }
            else
            {
                binding.MaxReceivedMessageSize = 1048576;
            }

            if (BindingConfig.EnableEndpointSecurity)
            {
                binding.Security.Mode = SecurityMode.Message;
                binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;

                // We need to override the SPN because we connect with an IP address (per WELVALIA-2239).
                var selfUri = new Uri(url);
                // The SPN is built from the lower-cased URL host. localhost is swapped for the
                // machine name, so a local URL yields the same SPN as one that uses this
                // computer's name.
                var selfHost = selfUri.Host.ToLowerInvariant();
                if (selfHost == "localhost")
                {
                    selfHost = Environment.MachineName.ToLowerInvariant();
                }
                var spn = $"ESETSECAUTH/{selfHost}";
                Logger.Trace("Using SPN : " + spn);
                var spnIdentity = EndpointIdentity.CreateSpnIdentity(spn);
                // The address carries the SPN identity, so the client expects the service under
                // that SPN rather than one derived from the URL host.
                var address = new EndpointAddress(selfUri, spnIdentity, new AddressHeader[] { });
                factory = new ChannelFactory<TService>(binding, address);
                // Windows authentication cannot fall back to NTLM, so authentication relies on the
                // SPN identity set above.
                factory.Credentials.Windows.AllowNtlm = false;
            }
            else
            {
                Logger.Warn("No service security activated.");
                binding.Security.Mode = SecurityMode.None;
                // Without endpoint security, the factory is built from the raw URL string with no
                // endpoint identity.
                factory = new ChannelFactory<TService>(binding, url);
            }

            // false marks the non-HTTP case for the language inspector. No basic-auth or
            // additional behaviors are added over TCP.
            factory.Endpoint.Behaviors.Add(new PreferredLanguagesInspectingBehavior(_connectionConfig.PreferredLanguages, false));

            // Each contract operation is checked against its TService method. Only methods marked
            // IncreaseMaxItemsInObjectGraph get their serializer object-graph limit raised to the
            // attribute's Limit.
            foreach (var operation in factory.Endpoint.Contract.Operations)
            {
                // Methods are looked up by operation name. When the contract name differs from the
                // method name, no method is found and the operation keeps its default limit.
                var method = typeof(TService).GetMethod(operation.Name);
                if (method != null)
                {
                    // The attribute must have exactly this type. Subclasses of
                    // IncreaseMaxItemsInObjectGraph are not matched.
                    var attribute = (IncreaseMaxItemsInObjectGraph)method.GetCustomAttributes(false).FirstOrDefault(a => a.GetType() == typeof(IncreaseMaxItemsInObjectGraph));
                    if (attribute != null)
                    {
                        var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                        if (behavior != null)
                        {
                            behavior.MaxItemsInObjectGraph = attribute.Limit;
                            Logger.Debug("{0}.MaxItemsInObjectGraph limit for {1} increased to {2}", operation.Name, typeof(TService), behavior.MaxItemsInObjectGraph);
                        }
                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// Mirrors the TCP factory over WebHttpBinding. It sends JSON, and adds language,
        /// basic-auth and any configured extra behaviors in that order.
        /// </summary>
        private ChannelFactory<TService> CreateChannelFactory_Http<TService>(string url)
        {
            Logger.Trace("(HTTP) Connecting to {0} on  {1}.", typeof(TService), url);

            ChannelFactory<TService> factory;
            var binding = new WebHttpBinding();
            binding.SendTimeout = BindingConfig.AlrilixClientTimeout;
            binding.OpenTimeout = BindingConfig.AlrilixOpenTimeout;

            // Same quota rule as TCP: management contracts get the larger message and buffer
            // limits, others only the smaller receive limit.
            if (typeof(IApiService_Management).IsAssignableFrom(typeof(TService)))
            {
                Logger.Trace("Increasing quotas for {0} on {1}.", typeof(TService), url);

                var quotas = new XmlDictionaryReaderQuotas();
                quotas.MaxStringContentLength = int.MaxValue;
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

                binding.MaxReceivedMessageSize = 134217728;
                binding.MaxBufferSize = 134217728;
            }
            else
            {
                binding.MaxReceivedMessageSize = 1048576;
            }

            if (BindingConfig.EnableEndpointSecurity)
            {
                // Transport security here means HTTPS with no transport-level client credential.
                // MakeServerUri picks the https scheme under the same flag, so the URL scheme and
                // the binding agree.
                binding.Security.Mode = WebHttpSecurityMode.Transport;
                var address = new EndpointAddress(new Uri(url));
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                factory = new ChannelFactory<TService>(binding, address);
            }
            else
            {
                Logger.Warn("No service security activated.");
                binding.Security.Mode = WebHttpSecurityMode.None;
                factory = new ChannelFactory<TService>(binding, url);
            }

            // WebHttpBehavior maps contract operations onto HTTP requests. JSON is set as the
            // default body format for outgoing requests.
            factory.Endpoint.Behaviors.Add(new WebHttpBehavior
            {
                DefaultOutgoingRequestFormat = WebMessageFormat.Json
            });
            factory.Endpoint.Behaviors.Add(new PreferredLanguagesInspectingBehavior(_connectionConfig.PreferredLanguages, true));
            // The access string comes from AuthenticationServerAccess. This behavior is added only
            // on the HTTP path.
            factory.Endpoint.Behaviors.Add(new BasicAuthInspectingBehavior(_connectionConfig.AuthenticationServerAccess));
            // Configured extra behaviors are optional and are added after the built-in ones.
            if (_connectionConfig.AdditionalBehaviors != null)
            {
                foreach (var behavior in _connectionConfig.AdditionalBehaviors)
                {
                    factory.Endpoint.Behaviors.Add(behavior);
                }
            }

            foreach (var operation in factory.Endpoint.Contract.Operations)
            {
                var method = typeof(TService).GetMethod(operation.Name);
                if (method != null)
                {
                    var attribute = (IncreaseMaxItemsInObjectGraph)method.GetCustomAttributes(false).FirstOrDefault(a => a.GetType() == typeof(IncreaseMaxItemsInObjectGraph));
                    if (attribute != null)
                    {
                        var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                        if (behavior != null)
                        {
                            behavior.MaxItemsInObjectGraph = attribute.Limit;
                            Logger.Debug("{0}.MaxItemsInObjectGraph limit for {1} increased to {2}", operation.Name, typeof(TService), behavior.MaxItemsInObjectGraph);
                        }
                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// Based on the <see cref="refresh"/> parameter does either:
        /// <list type="bullet">
        /// <item>Discovery - searches for WELVALIA server in the network and sets it (if anything is found).</item>
        /// <item>Caches the last found server or raises an exception if there are none available.</item>
        /// </list>
        /// </summary>
        /// <param name="refresh"></param>
        /// <param name="forceTest">Don't use cache and always connect with the server.</param>
        /// <returns></returns>
        private string FindWelvaliaServerAddress(bool refresh, bool forceTest)
        {
            Logger.Trace("Finding server: refresh={0}, forceTest={1}", refresh, forceTest);

            // A refresh replaces the cache even if the cached server still works. If the scan
            // throws, the assignment never happens and the previous address is kept.
            if (_welvaliaServerAddress == null || refresh)
            {
                _welvaliaServerAddress = GetServerFromSrvRecords();
                Logger.Info("Determined server with address: {0}", _welvaliaServerAddress);
            }
            else
            {
                // forceTest matters only when the cache is used. A failing test throws to the
                // caller but leaves the cached address in place for later calls.
                if (forceTest)
                {
                    Logger.Trace("Testing already cached server: {0}:{1}", _welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
                    TestServer(_welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
                }
            }

            // _welvaliaServerAddress is non-null here, because GetServerFromSrvRecords either
            // returns a server or throws.
            return MakeServerUri(_welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
        }

        /// <summary>
        /// Gets list of _welvalia-api_secure._tcp record targets, tries to connect to these targets to obtain version and other info. (Does not return WELVALIA server if version is not compatible or check request fails.)
        /// </summary>
        /// <returns>Record target</returns>
        private HostnameAndPort GetServerFromSrvRecords()
        {
            // Get list of srv DNS records
            var srvRecords = _dnsHelper.Lookup(WELVALIAConstants.WELVALIASrvName, true);
            // An empty list is only logged; the loop below is then skipped and
            // WelvaliaNoContactableServerException is thrown.
            if (srvRecords.Count == 0)
            {
                Logger.Warn("No SRV records returned for {0}", WELVALIAConstants.WELVALIASrvName);
            }

            // Test connection with servers (in order of sorted srv records)
            WelvaliaException prevException = null;
            // Every exception from a record is caught, so one unreachable or incompatible server
            // does not stop the scan.
            foreach (var srvRecord in srvRecords)
            {
                var hostname = srvRecord.Target;
                var port = srvRecord.Port;
                try
                {
                    // TestServer throws on any failure: a missing config, an unreachable host or a
                    // version mismatch.
                    TestServer(hostname, port);

                    // First non-faulted server is used.
                    return new HostnameAndPort(hostname, port);
                }
                catch (Exception ex)
                {
                    // Prefer first encountered version error, because it is more interesting.
                    if (prevException == null && ex is WelvaliaException)
                    {
                        // Only the first WelvaliaException is kept. Other errors, such as
                        // timeouts, are logged but never rethrown. For example, a timeout followed
                        // by a compatibility mismatch ends with the mismatch being thrown.
                        prevException = (WelvaliaException)ex;
                    }
                    Logger.Warn("There is a faulty server in the network (will try to connect to another servers): {0}:{1} ({2})", hostname, port, ex.GetType());
                    Logger.Debug(ex, "Could not connect to endpoint at \"{0}\" on port {1}.", hostname, port);
                }
            }

            // A WelvaliaException, such as a compatibility mismatch or missing config, is rethrown
            // in place of the generic "no reachable servers" error.
            if (prevException != null)
            {
                throw prevException;
            }

            // Reached when there are no records, or when every record failed with exceptions that
            // are not WelvaliaException.
            throw new WelvaliaNoContactableServerException("No reachable servers found.");
        }

        /// <summary>
        /// Reads only the cache and does no lookup or network call. It returns null until a lookup
        /// has succeeded, and the URI it returns has the same format as MakeServerUri.
        /// </summary>
        public string GetCurrentServerUri_OrNull()
        {
            if (_welvaliaServerAddress == null)
            {
                return null;
            }
            return MakeServerUri(_welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
        }

        /// <summary>
        /// Starts one thread per SRV record, and each thread fills only its own slot of result. All
        /// threads are joined before the result is read, and servers come back sorted by
        /// "host:port". Errors are stored on the Server entries instead of being thrown.
        /// </summary>
        public List<Server> GetServersHealth(string currentServerProcessId, string currentServerUri)
        {
            // Get list of srv DNS records
            var srvRecords = _dnsHelper.Lookup(WELVALIAConstants.WELVALIASrvName, false);

            var threads = new Thread[srvRecords.Count];

            var result = new Server[srvRecords.Count];

            Logger.Trace("Getting servers - begin");
            for (var i = 0; i < srvRecords.Count; i++)
            {
                // The loop variable is copied because a for loop shares one variable across
                // iterations. A lambda capturing i directly could read a later index once the
                // thread runs.
                var recordIndex = i;
                threads[recordIndex] = new Thread(() =>
                {
                    var srvRecord = srvRecords[recordIndex];

                    var server = new Server
                    {
                        Hostname = srvRecord.Target,
                        Port = srvRecord.Port,
                        CanBeDeleted = false
                    };

                    Logger.Trace("Server {0} - {1}, {2}", recordIndex, server.Hostname, server.Port);

                    try
                    {
                        // Servers that report no data compatibility get 0.
                        int incompatibleServerVersion = 0;

                        Logger.Trace("Server {0} - getting version - begin", recordIndex);
                        var serviceDiscoveryInfo = GetServerVersion(server.Hostname, server.Port);
                        Logger.Trace("Server {0} - getting version - end", recordIndex);

                        server.Version = serviceDiscoveryInfo.ServerVersion;
                        server.DataCompatibility = serviceDiscoveryInfo.DataCompatibility ?? incompatibleServerVersion;

                        Logger.Trace("Server info {0}: version = {1}, data compatibility = {2}", recordIndex, serviceDiscoveryInfo.ServerVersion, serviceDiscoveryInfo.DataCompatibility);

                        // A process ID, when given, takes precedence over the URI. Either
                        // comparison decides IsActive; with neither, no server is active.
                        if (currentServerProcessId != null)
                        {
                            server.IsActive = serviceDiscoveryInfo.ProcessId == currentServerProcessId;
                            Logger.Trace("Server {0} active (based on process ID): {1}", recordIndex, server.IsActive);
                        }
                        else if (currentServerUri != null)
                        {
                            // The URI is formed the same way as MakeServerUri and compared
                            // case-insensitively. currentServerUri must use that format, such as
                            // the value from GetCurrentServerUri_OrNull.
                            server.IsActive = MakeServerUri(server.Hostname, server.Port).Equals(currentServerUri, StringComparison.InvariantCultureIgnoreCase);
                            Logger.Trace("Server {0} active (based on current server URI): {1}", recordIndex, server.IsActive);
                        }
                        else
                        {
                            server.IsActive = false;

                            Logger.Trace("Server {0} is not active (no info)", recordIndex);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Trace(e, "Server has error: {0}.", recordIndex);
                        Exception exceptionToReport = null;

                        // Extract WELVALIA exception wrapped in FaultException from response
                        if (e is FaultException<WelvaliaFault> && ((FaultException<WelvaliaFault>)e).Detail != null)
                        {
                            // For a WelvaliaFault with a detail, the message comes from the
                            // exception it carries. If GetException returns null, the fault itself
                            // is reported.
                            exceptionToReport = ((FaultException<WelvaliaFault>)e).Detail.GetException();
                        }
                        if (exceptionToReport == null)
                        {
                            exceptionToReport = e;
                        }

                        server.HasError = true;
                        server.ErrorMessage = exceptionToReport.Message;
                        Logger.Trace(e, "Server error message: {0}.", server.ErrorMessage);
                    }

                    // Each thread writes only its own index, so the array needs no locking. Join
                    // in the next loop makes the writes visible before sorting.
                    result[recordIndex] = server;
                });
                threads[recordIndex].Start();
            }

            for (var i = 0; i < srvRecords.Count; i++)
            {
                Logger.Trace("Collecting server {0} - begin", i);
                threads[i].Join();
                Logger.Trace("Collecting server {0} - end", i);
            }

            Logger.Trace("Getting servers - end");

            // Ports are sorted as text, so "h:10" comes before "h:9".
            return result.OrderBy(s => s.Hostname + ":" + s.Port).ToList();
        }

        /// <summary>
        /// Returns normally only when the server is compatible. Otherwise it throws: a
        /// WelvaliaException for missing config, a mismatch exception, or the connection error from
        /// GetServerVersion.
        /// </summary>
        private void TestServer(string hostname, ushort port)
        {
            Logger.Trace("Testing server: {0}:{1}", hostname, port);

            if (_connectionConfig.CompatibilityComponent == null)
            {
                throw new WelvaliaException("Compatibility component not set");
            }

            if (!_connectionConfig.Compatibility.HasValue)
            {
                throw new WelvaliaException("Compatibility not set");
            }

            // Get server data version
            var versionInfo = GetServerVersion(hostname, port);
            // The Version constructor throws if the reported server version is null or not a valid
            // version string.
            var serverVersion = new Version(versionInfo.ServerVersion);

            // If server's data version is sent, compare version, else compare server version and client version.
            if (versionInfo.Compatibility != null)
            {
                // A server that reports a compatibility value is judged only on equality with the
                // client's configured value. The assembly version is ignored in that case.
                var serverCompatibility = versionInfo.Compatibility;
                var clientCompatibility = _connectionConfig.Compatibility.Value;
                Logger.Trace("Testing server {0}:{1} - server compatibility: {2}, client compatibility: {3}", hostname, port, serverCompatibility, clientCompatibility);
                if (serverCompatibility != clientCompatibility)
                {
                    Logger.Info("Not compatible with server {0}:{1} - server compatibility: {2}, client compatibility: {3}", hostname, port, serverCompatibility, clientCompatibility);
                    // The exception carries the assembly and server versions, not the
                    // compatibility values that were compared.
                    throw new WelvaliaCompatibilityMismatchException(_assemblyVersion, serverVersion);
                }
            }
            else
            {
                var clientVersion = _assemblyVersion;
                Logger.Trace("Testing server {0}:{1} - server version: {2}, client version: {3}", hostname, port, serverVersion, clientVersion);
                // With no compatibility value from the server, the assembly version is checked
                // against the server version by IsCompatible.
                if (!IsCompatible(clientVersion, serverVersion))
                {
                    Logger.Info("Not compatible with server {0}:{1} - server version: {2}, client version: {3}", hostname, port, serverVersion, clientVersion);
                    throw new WelvaliaServerVersionMismatchException(clientVersion, serverVersion);
                }
            }
        }

        /// <summary>
        /// Builds a fresh factory and channel for each call and closes the channel in finally. If
        /// the public API's Discover endpoint is missing over TCP, it retries through the old
        /// DiscoveryService contract.
        /// </summary>
        private ServiceDiscoveryInfo GetServerVersion(string hostname, ushort port)
        {
            var serverUri = MakeServerUri(hostname, port);
            try
            {
                var url = serverUri + GetServiceRelativeEndpoint(typeof(IApiService_Public));
                var serviceFactory = ConnectToService<IApiService_Public>(url);
                var service = serviceFactory.CreateChannel();
                try
                {
                    // The component, the assembly version as a string and the configured
                    // compatibility value are all sent to the server.
                    return service.Discover(_connectionConfig.CompatibilityComponent, CompatibilityVersion: _assemblyVersion.ToString(), Compatibility: _connectionConfig.Compatibility.Value);
                }
                finally
                {
                    // Closing cannot throw, so an exception from Discover reaches the caller
                    // unchanged.
                    WcfUtils.Close((IClientChannel)service);
                }
            }
            catch(EndpointNotFoundException ex)
            {
                // There was no Discover in ApiService_Public in < 2.7, so try old DiscoveryService
                if (_connectionConfig.IntegrationMode.Value != IntegrationMode.Tcp)
                {
                    // Over HTTP the endpoint-not-found error is rethrown unchanged. The HTTP
                    // endpoint map has no IDiscoveryService entry to fall back to.
                    throw;
                }
                Logger.Trace(ex, "API service Endpoint not found, probably core < 2.7, retrying with old DiscoveryService.");
                var url = serverUri + GetServiceRelativeEndpoint(typeof(IDiscoveryService));
                var serviceFactory = ConnectToService<IDiscoveryService>(url);
                var serviceChannel = serviceFactory.CreateChannel();
                try
                {
                    // Versions before 2.7 does not support compatibility component. But when test connection from 5.3 with 2.8 this can be used.
                    CompatibilityComponent? compatibilityComponent;
                    try
                    {
                        // There can be any number of components in old version, but we send only known components to new DefaultComponentTypes
                        compatibilityComponent = _connectionConfig.CompatibilityComponent.ToCompatibilityComponent();
                    } catch(Exception ex2)
                    {
                        Logger.Trace(ex2, "Cannot convert to CompatibilityComponent: {0}.", _connectionConfig.CompatibilityComponent);
                        // A component that cannot be converted is not fatal. The call then
                        // proceeds without a component.
                        compatibilityComponent = null;
                    }
                    if (compatibilityComponent != null)
                    {
                        try
                        {
                            Logger.Trace("Trying with sending compatibilityComponent: {0}", compatibilityComponent);
                            return serviceChannel.Discover(compatibilityComponent.Value, CompatibilityVersion: _assemblyVersion.ToString(), Compatibility: _connectionConfig.Compatibility.Value);
                        }
                        catch(FaultException<ExceptionDetail> ex2)
                        {
                            // Versions before 3.4(?) does not support compatibility component. So server is not componet aware (probably 2.7 or 2.8 with TP).
                            Logger.Trace(ex2, "Exception thrown while calling old IDiscoveryService.");
                            // A fault whose message contains the component name between two
                            // identical characters is taken as the old server rejecting the
                            // component. The call is then retried without one; any other fault is
                            // rethrown.
                            if (ExceptionTextContainsComponentName(ex2, compatibilityComponent.Value.ToString()))
                            {
                                Logger.Trace("There is component name in error message");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    Logger.Trace("Trying without sending compatibilityComponent");
                    // This is the last attempt, and its exceptions are not caught here.
                    return serviceChannel.Discover(null, CompatibilityVersion: _assemblyVersion.ToString(), Compatibility: _connectionConfig.Compatibility.Value);
                }
                finally
                {
                    WcfUtils.Close((IClientChannel)serviceChannel);
                }
            }            
        }

        /// <summary>
        /// The pattern is any one character, the escaped name, then any one character. It returns
        /// true only if the two captured characters are equal. Example, with the name Agent:
        /// 'Agent' matches, but (Agent) does not, because ( and ) differ. Only the first match in
        /// the message is checked.
        /// </summary>
        private static bool ExceptionTextContainsComponentName(FaultException<ExceptionDetail> e, string componentName)
        {
            var component = "(.)";
            var regex = new Regex(component + Regex.Escape(componentName) + component);
            if (e.Message != null)
            {
                var match = regex.Match(e.Message);
                // The pattern has two capture groups, so a successful match has three groups,
                // counting the whole match.
                if (match.Success && match.Groups.Count == 3 && match.Groups[1].Value == match.Groups[2].Value)
                {
                    return true;
                }
            }
            return false;
        }

        private string MakeServerUri(string hostname, ushort port)
        {
            var integrationMode = _connectionConfig.IntegrationMode.Value;

            // IPv6 addresses are wrapped in square brackets
            if (hostname.Contains(":"))
            {
                hostname = "[" + hostname + "]";
            }

            switch (integrationMode)
            {
                case IntegrationMode.Tcp:
                    // The port is formatted with the invariant culture, so the URI does not depend
                    // on the current locale.
                    return string.Format("net.tcp://{0}:{1}/", hostname, port.ToString(CultureInfo.InvariantCulture));
                case IntegrationMode.Http:
                    var schema = BindingConfig.EnableEndpointSecurity ? "https" : "http";
                    return string.Format("{0}://{1}:{2}/", schema, hostname, port.ToString(CultureInfo.InvariantCulture));
                default:
                    throw new Exception($"Unhandled mode: {integrationMode}");
            }
        }

        /// <summary>
        /// The relative path depends on the integration mode. A contract with no entry throws
        /// InvalidOperationException. Over HTTP, the public API maps to an empty path, so its URL
        /// is the base URI itself.
        /// </summary>
        private string GetServiceRelativeEndpoint(Type serviceType)
        {
            switch (_connectionConfig.IntegrationMode.Value)
            {
                case IntegrationMode.Tcp:
                    if (!ServiceRelativeEndpointMap_Tcp.ContainsKey(serviceType))
                    {
                        throw new InvalidOperationException($"No service endpoint definition found for service type {serviceType}.");
                    }
                    return ServiceRelativeEndpointMap_Tcp[serviceType];
                case IntegrationMode.Http:
                    if (!ServiceRelativeEndpointMap_Http.ContainsKey(serviceType))
                    {
                        throw new InvalidOperationException($"No service endpoint definition found for service type {serviceType}.");
                    }
                    return ServiceRelativeEndpointMap_Http[serviceType];
                default:
                    throw new Exception($"Unhandled mode: {_connectionConfig.IntegrationMode}");
            }
        }

        /// <summary>
        /// Major and minor versions must be equal, and the server build must not be older than the
        /// client's; revision is ignored. Example: client 2.7.5 accepts server 2.7.9 but rejects
        /// 2.7.3 and 2.8.0. A server version "2.7" has build -1, so it fails against any client
        /// build of 0 or more.
        /// </summary>
        private static bool IsCompatible(Version client, Version server)
        {
            return client.Major == server.Major && client.Minor == server.Minor && server.Build >= client.Build;
        }
    }
}
