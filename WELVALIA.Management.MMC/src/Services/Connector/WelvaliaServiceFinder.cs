/*
 * Finds a usable server and builds WCF channel factories for its services. FindService resolves an
 * address through FindWelvaliaServerAddress, which looks up SRV records through the DNS helper.
 * Each candidate is checked by TestServer, which calls Discover on the public API through
 * GetServerVersion. The first candidate that passes is cached in _welvaliaServerAddress for later
 * calls. The integration mode in the connection config decides both the URI scheme (net.tcp for
 * ActiveDirectory, http or https for Database) and the binding: NetTcpBinding with SPN-based
 * message security, or WebHttpBinding with JSON and Basic authentication. GetServersHealth queries
 * every domain-wide record in parallel and reports the version or the error for each one, without
 * changing the cached address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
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
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The TCP map also contains the old discovery service, which GetServerVersion uses as a
        /// fallback. The HTTP map has no such entry, so asking for it in Database mode throws
        /// InvalidOperationException.
        /// </summary>
        private static readonly Dictionary<Type, string> ServiceRelativeEndpointMap_Tcp = new Dictionary<Type, string>
        {
            {
                typeof (IApiService_Public),
                "ApiService_Public"
            },
            {
                typeof (IApiService_Authentication),
                "ApiService_Authentication"
            },
            {
                typeof (IApiService_Management),
                "ApiService_Management"
            },
            {
                typeof (IDiscoveryService),
                "DiscoveryService"
            }
        };

        private static readonly Dictionary<Type, string> ServiceRelativeEndpointMap_Http = new Dictionary<Type, string>
        {
            {
                typeof (IApiService_Public),
                ""
            },
            {
                typeof (IApiService_Authentication),
                "auth/v2"
            },
            {
                typeof (IApiService_Management),
                "manage/v2"
            }
        };

        /// <summary>
        /// This client version is sent with every Discover call and is compared with the server
        /// version in IsCompatible.
        /// </summary>
        private static Version _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

        private readonly ConnectionConfig.Config _connectionConfig;
        private readonly IDnsHelper _dnsHelper;
        /// <summary>
        /// Null until the first successful lookup. It is replaced only when GetServerFromSrvRecords
        /// returns, so a failed refresh leaves the previous address in place.
        /// </summary>
        private HostnameAndPort _welvaliaServerAddress;

        public WelvaliaServiceFinder(ConnectionConfig.Config config)
        {
            // Called before any binding is built, so that later HTTPS connections can negotiate
            // the newer TLS versions.
            Initializations.EnsureNewSecurityProtocolsEnabled();

            _connectionConfig = config;

            // UseDnsForAddress must have a value, or .Value throws. With false, the configured
            // server addresses stand in for DNS answers.
            if (_connectionConfig.UseDnsForAddress.Value)
            {
                _dnsHelper = new DnsHelper();
            }
            else
            {
                _dnsHelper = new ConstDnsHelper(_connectionConfig.AuthenticationServerAddresses);
            }
        }

        public ChannelFactory<TService> FindService<TService>(bool refreshDiscovery, bool forceTest)
        {
            var welvaliaServerAddress = FindWelvaliaServerAddress(refreshDiscovery, forceTest);
            var url = welvaliaServerAddress + GetServiceRelativeEndpoint(typeof (TService));
            return ConnectToService<TService>(url);
        }

        private ChannelFactory<TService> ConnectToService<TService>(string url)
        {
            // IntegrationMode must have a value. Any mode other than the two handled ones throws a
            // plain Exception.
            var mode = _connectionConfig.IntegrationMode.Value;
            switch (mode)
            {
                case IntegrationMode.Database:
                    return CreateChannelFactory_Http<TService>(url);
                case IntegrationMode.ActiveDirectory:
                    return CreateChannelFactory_Tcp<TService>(url);
                default:
                    throw new Exception("Unhandled mode: " + mode);
            }
        }

        private ChannelFactory<TService> CreateChannelFactory_Tcp<TService>(string url)
        {
            Logger.Trace("(TCP) Connecting to {0} on  {1}.", typeof (TService), url);

            var binding = new NetTcpBinding
            {
                SendTimeout = BindingConfig.AlrilixClientTimeout,
                OpenTimeout = BindingConfig.AlrilixOpenTimeout
            };

            // The management contract, or any interface deriving from it, gets large message
            // limits. All other contracts stay at 1 MiB.
            if (typeof (IApiService_Management).IsAssignableFrom(typeof (TService)))
            {
                Logger.Trace("Increasing quotas for {0} on {1}.", typeof (TService), url);

                var quotas = new XmlDictionaryReaderQuotas {MaxStringContentLength = int.MaxValue};

                // The reader quotas are replaced with a new object, so every quota other than
                // MaxStringContentLength falls back to the XmlDictionaryReaderQuotas defaults.
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);
                // 134217728 bytes is 128 MiB. In buffered transfer mode WCF requires MaxBufferSize
                // to equal MaxReceivedMessageSize, which is why both are set.
                binding.MaxReceivedMessageSize = 134217728;
                binding.MaxBufferSize = 134217728;
            }
            else
            {
                binding.MaxReceivedMessageSize = 1048576;
            }

            ChannelFactory<TService> channelFactory;
            if (BindingConfig.EnableEndpointSecurity)
            {
                binding.Security.Mode = SecurityMode.Message;
                binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;

                // The SPN is built from the URL host, lowercased, so that the expected service
                // identity follows whichever server was chosen.
                var endpointAddress = new Uri(url);

                var hostname = endpointAddress.Host.ToLowerInvariant();
                // A localhost URL is mapped to the local machine name, so the SPN names the real
                // host instead of "localhost".
                if (hostname.Equals("localhost"))
                {
                    hostname = Environment.MachineName.ToLowerInvariant();
                }

                var spn = string.Format("{0}/{1}", "ESETSECAUTH", hostname);
                Logger.Trace("Using SPN : " + spn);
                var spnIdentity = EndpointIdentity.CreateSpnIdentity(spn);
                var spnSecureEndpointAddress = new EndpointAddress(endpointAddress, spnIdentity);

                channelFactory = new ChannelFactory<TService>(binding, spnSecureEndpointAddress);
                // With NTLM disallowed, Windows authentication must use Kerberos, which needs the
                // SPN built above.
                channelFactory.Credentials.Windows.AllowNtlm = false;
            }
            else
            {
                Logger.Warn("No service security activated.");

                binding.Security.Mode = SecurityMode.None;
                // Unsecured mode: the plain URL string is used, with no identity attached.
                channelFactory = new ChannelFactory<TService>(binding, url);
            }

            // isHttp is false here because a TCP binding has no HTTP request property.
            channelFactory.Endpoint.Behaviors.Add(new PreferredLanguagesInspectingBehavior(
                _connectionConfig.PreferredLanguages,
                isHttp: false)
            );

            // Increase maxItemsInObjectGraph if IncreaseMaxItemsInObjectGraph attribute is set
            foreach (OperationDescription operationDescription in channelFactory.Endpoint.Contract.Operations)
            {
                // The contract method is looked up by the operation's name. Operations with no
                // matching method are skipped, and only the exact attribute type counts, not
                // subclasses of it.
                MemberInfo methodInfo = typeof (TService).GetMethod(operationDescription.Name);
                if (methodInfo != null)
                {
                    var IncreaseMaxItemsInObjectGraphAttr = (IncreaseMaxItemsInObjectGraph)
                        methodInfo.GetCustomAttributes(false)
                            .FirstOrDefault(a => a.GetType() == typeof (IncreaseMaxItemsInObjectGraph));

                    if (IncreaseMaxItemsInObjectGraphAttr != null)
                    {
                        var dataContractBehavior = operationDescription.Behaviors
                            .Find<DataContractSerializerOperationBehavior>();
                        // Only operations that already have the data-contract serializer behavior
                        // get the higher limit.
                        if (dataContractBehavior != null)
                        {
                            dataContractBehavior.MaxItemsInObjectGraph = IncreaseMaxItemsInObjectGraphAttr.Limit;
                            Logger.Debug("{0}.MaxItemsInObjectGraph limit for {1} increased to {2}",
                                operationDescription.Name,
                                typeof (TService),
                                dataContractBehavior.MaxItemsInObjectGraph);
                        }
                    }
                }
            }

            return channelFactory;
        }

        /// <summary>
        /// Database mode: REST-style calls over WebHttpBinding. The size limits work the same way
        /// as in the TCP factory.
        /// </summary>
        private ChannelFactory<TService> CreateChannelFactory_Http<TService>(string url)
        {
            Logger.Trace("(HTTP) Connecting to {0} on  {1}.", typeof(TService), url);
            var binding = new WebHttpBinding();

            binding.SendTimeout = BindingConfig.AlrilixClientTimeout;
            binding.OpenTimeout = BindingConfig.AlrilixOpenTimeout;

            if (typeof(IApiService_Management).IsAssignableFrom(typeof(TService)))
            {
                Logger.Trace("Increasing quotas for {0} on {1}.", typeof(TService), url);

                var quotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = int.MaxValue };

                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);
                binding.MaxReceivedMessageSize = 134217728;
                binding.MaxBufferSize = 134217728;
            }
            else
            {
                binding.MaxReceivedMessageSize = 1048576;
            }

            ChannelFactory<TService> channelFactory;
            if (BindingConfig.EnableEndpointSecurity)
            {
                // Transport mode means HTTPS, which matches the https scheme MakeServerUri
                // produces when endpoint security is on. There is no transport-level client
                // credential; callers authenticate through the Basic header added below.
                binding.Security.Mode = WebHttpSecurityMode.Transport;

                var endpointAddress = new EndpointAddress(new Uri(url));

                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                channelFactory = new ChannelFactory<TService>(binding, endpointAddress);
            }
            else
            {
                Logger.Warn("No service security activated.");

                binding.Security.Mode = WebHttpSecurityMode.None;
                channelFactory = new ChannelFactory<TService>(binding, url);
            }

            // Behaviors are added in a fixed order: JSON web formatting first, then the language
            // and Basic-auth inspectors, then any behaviors supplied in the config. A null
            // AdditionalBehaviors list is skipped.
            channelFactory.Endpoint.Behaviors.Add(new WrappedJsonClientWebHttpBehavior
                                                  {
                                                      DefaultOutgoingRequestFormat = WebMessageFormat.Json
                                                  }
            );

            channelFactory.Endpoint.Behaviors.Add(new PreferredLanguagesInspectingBehavior(
                _connectionConfig.PreferredLanguages,
                isHttp: true)
            );

            channelFactory.Endpoint.Behaviors.Add(new BasicAuthInspectingBehavior(_connectionConfig.AuthenticationServerAccess));

            if (_connectionConfig.AdditionalBehaviors != null)
            {
                foreach (var behavior in _connectionConfig.AdditionalBehaviors)
                {
                    channelFactory.Endpoint.Behaviors.Add(behavior);
                }
            }

            // Increase maxItemsInObjectGraph if IncreaseMaxItemsInObjectGraph attribute is set
            foreach (OperationDescription operationDescription in channelFactory.Endpoint.Contract.Operations)
            {
                MemberInfo methodInfo = typeof(TService).GetMethod(operationDescription.Name);
                if (methodInfo != null)
                {
                    var IncreaseMaxItemsInObjectGraphAttr = (IncreaseMaxItemsInObjectGraph)
                        methodInfo.GetCustomAttributes(false)
                            .FirstOrDefault(a => a.GetType() == typeof(IncreaseMaxItemsInObjectGraph));

                    if (IncreaseMaxItemsInObjectGraphAttr != null)
                    {
                        var dataContractBehavior = operationDescription.Behaviors
                            .Find<DataContractSerializerOperationBehavior>();
                        if (dataContractBehavior != null)
                        {
                            dataContractBehavior.MaxItemsInObjectGraph = IncreaseMaxItemsInObjectGraphAttr.Limit;
                            Logger.Debug("{0}.MaxItemsInObjectGraph limit for {1} increased to {2}",
                                operationDescription.Name,
                                typeof(TService),
                                dataContractBehavior.MaxItemsInObjectGraph);
                        }
                    }
                }
            }

            return channelFactory;
        }

        private string FindWelvaliaServerAddress(bool refresh, bool forceTest)
        {
            Logger.Trace("Finding server: refresh={0}, forceTest={1}", refresh, forceTest);
            // A fresh lookup also tests every candidate, so forceTest only matters when a cached
            // address is reused.
            if (_welvaliaServerAddress == null || refresh)
            {
                _welvaliaServerAddress = GetServerFromSrvRecords();
                Logger.Info("Determined server with address: {0}", _welvaliaServerAddress);
            }
            else if (forceTest)
            {
                Logger.Trace("Testing already cached server: {0}:{1}", _welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
                // If the cached server fails the test, the exception propagates and the cache
                // keeps its stale value. A later call with refresh set is needed to replace it.
                TestServer(_welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
            }

            return MakeServerUri(_welvaliaServerAddress.Hostname, _welvaliaServerAddress.Port);
        }

        /// <summary>
        /// Returns the first record that passes TestServer. No later records are contacted after
        /// that.
        /// </summary>
        private HostnameAndPort GetServerFromSrvRecords()
        {
            // useSiteRecords: true is passed here, unlike the call in GetServersHealth, which passes
            // false to get the domain-wide records only. The first server that passes TestServer,
            // in the order returned, is chosen.
            var srvRecords = _dnsHelper.Lookup(WELVALIAConstants.WELVALIASrvName, useSiteRecords: true);
            if (srvRecords.Count == 0)
            {
                Logger.Warn("No SRV records returned for {0}", WELVALIAConstants.WELVALIASrvName);
            }

            // Only the first WelvaliaException is kept, so a compatibility mismatch is reported in
            // preference to later network errors. If every failure is a plain network error, the
            // result is WelvaliaNoContactableServerException, including when no records were returned.
            WelvaliaException error = null;
            foreach (var srvRecord in srvRecords)
            {
                var hostname = srvRecord.Target;
                var port = srvRecord.Port;
                try
                {
                    TestServer(hostname, port);
                    return new HostnameAndPort(hostname, port);
                }
                catch (Exception e)
                {
                    // We need to store first error of WelvaliaException to see a proper error message at least
                    if (error == null && e is WelvaliaException)
                    {
                        error = (WelvaliaException)e;
                    }

                    Logger.Warn("There is a faulty server in the network (will try to connect to another servers): {0}:{1} ({2})",
                        hostname, port,
                        e.GetType());
                    // The full exception goes only to the debug log. The warning above records
                    // just its type.
                    Logger.Debug(e, "Could not connect to endpoint at \"{0}\" on port {1}.", hostname, port);
                }
            }

            if (error != null)
            {
                throw error;
            }

            throw new WelvaliaNoContactableServerException("No reachable servers found.");
        }

        /// <summary>
        /// No network call is made here. The method returns null before the first successful
        /// lookup.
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
        /// Unlike FindService, no TestServer compatibility check is made. A reachable server is
        /// reported with its version even if this client could not use it. No records gives an
        /// empty list.
        /// </summary>
        public List<Server> GetServersHealth(string currentServerProcessId, string currentServerUri)
        {
            // false: the domain-wide records, without the site-specific ones
            var srvRecords = _dnsHelper.Lookup(WELVALIAConstants.WELVALIASrvName, useSiteRecords: false);

            var threads = new Thread[srvRecords.Count];
            var result = new Server[srvRecords.Count];
            Logger.Trace("Getting servers - begin");

            for (var i = 0; i < srvRecords.Count; i++)
            {
                // The copy makes each thread capture its own index, because the shared loop
                // variable would already have moved on when the thread runs.
                var recordIndex = i;
                threads[recordIndex] = new Thread(() =>
                {
                    // Each thread writes only its own slot in result, so no locking is needed. The
                    // Join loop below makes all the writes visible before sorting.
                    var srvRecord = srvRecords[recordIndex];

                    var server = new Server();
                    server.Hostname = srvRecord.Target;
                    server.Port = srvRecord.Port;
                    server.CanBeDeleted = false;

                    Logger.Trace("Server {0} - {1}, {2}", recordIndex, server.Hostname, server.Port);

                    try
                    {
                        var noVersion = 0;

                        Logger.Trace("Server {0} - getting version - begin", recordIndex);
                        var serviceDiscoveryInfo = GetServerVersion(server.Hostname, server.Port);
                        Logger.Trace("Server {0} - getting version - end", recordIndex);

                        server.Version = serviceDiscoveryInfo.ServerVersion;
                        // A server that reports no data compatibility is shown as 0.
                        server.DataCompatibility = serviceDiscoveryInfo.DataCompatibility ?? noVersion;
                        Logger.Trace("Server info {0}: version = {1}, data compatibility = {2}", recordIndex,
                            serviceDiscoveryInfo.ServerVersion, serviceDiscoveryInfo.DataCompatibility);

                        if (currentServerProcessId != null)
                        {
                            server.IsActive = serviceDiscoveryInfo.ProcessId == currentServerProcessId;
                            Logger.Trace("Server {0} active (based on process ID): {1}", recordIndex, server.IsActive);
                        }
                        else if (currentServerUri != null)
                        {
                            server.IsActive = MakeServerUri(server.Hostname, server.Port).Equals(currentServerUri,
                                StringComparison.InvariantCultureIgnoreCase);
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

                        Exception exceptionForMessage = null;
                        var fe = e as FaultException<WelvaliaFault>;
                        if (fe != null && fe.Detail != null)
                        {
                            // A server-side WelvaliaFault is unwrapped so that the user sees the domain
                            // error message rather than the WCF fault text.
                            exceptionForMessage = fe.Detail.GetException();
                        }
                        if (exceptionForMessage == null)
                        {
                            exceptionForMessage = e;
                        }

                        server.HasError = true;
                        server.ErrorMessage = exceptionForMessage.Message;
                        Logger.Trace(e, "Server error message: {0}.", server.ErrorMessage);
                    }

                    result[recordIndex] = server;
                });

                threads[i].Start();
            }

            // Join has no timeout. Each thread's wait is bounded only by the binding's open and
            // send timeouts.
            for (var i = 0; i < srvRecords.Count; i++)
            {
                Logger.Trace("Collecting server {0} - begin", i);
                threads[i].Join();
                Logger.Trace("Collecting server {0} - end", i);
            }
            Logger.Trace("Getting servers - end");

            // The sort is by the "host:port" string, not numerically. For example, "h:10" sorts
            // before "h:9".
            return result.OrderBy(s => s.Hostname + ":" + s.Port).ToList();
        }

        /// <summary>
        /// Throws on failure and returns nothing on success. Both config values are checked before
        /// any network call.
        /// </summary>
        private void TestServer(string hostname, ushort port)
        {
            Logger.Trace("Testing server: {0}:{1}", hostname, port);
            if (_connectionConfig.CompatibilityComponent == null)
            {
                throw new WelvaliaException("Compatibility component not set");
            }
            if (_connectionConfig.Compatibility == null)
            {
                throw new WelvaliaException("Compatibility not set");
            }

            var serviceDiscoveryInfo = GetServerVersion(hostname, port);
            // A version string that Version cannot parse throws here, and the caller treats that
            // as a failure of this server.
            var serverVersion = new Version(serviceDiscoveryInfo.ServerVersion);
            // When the server reports a compatibility value, only exact equality with the client's
            // value counts, and the assembly versions are ignored.
            if (serviceDiscoveryInfo.Compatibility != null)
            {
                var serverCompatibility = serviceDiscoveryInfo.Compatibility;
                var clientCompatibility = _connectionConfig.Compatibility.Value;
                Logger.Trace("Testing server {0}:{1} - server compatibility: {2}, client compatibility: {3}",
                    hostname, port, serverCompatibility, clientCompatibility);

                if (serverCompatibility != clientCompatibility)
                {
                    Logger.Info("Not compatible with server {0}:{1} - server compatibility: {2}, client compatibility: {3}",
                                hostname, port, serverCompatibility, clientCompatibility);
                    throw new WelvaliaCompatibilityMismatchException(_assemblyVersion, serverVersion);
                }
            }
            else
            {
                Logger.Trace("Testing server {0}:{1} - server version: {2}, client version: {3}",
                    hostname, port, serverVersion, _assemblyVersion);
                // Used only for servers that report no compatibility value.
                if (!IsCompatible(_assemblyVersion, serverVersion))
                {
                    Logger.Info("Not compatible with server {0}:{1} - server version: {2}, client version: {3}",
                                hostname, port, serverVersion, _assemblyVersion);
                    throw new WelvaliaServerVersionMismatchException(_assemblyVersion, serverVersion);
                }
            }
        }

        /// <summary>
        /// A new channel factory is built on every call, and the channel is closed in finally even
        /// when Discover throws.
        /// </summary>
        private ServiceDiscoveryInfo GetServerVersion(string hostname, ushort port)
        {
            var serverUri = MakeServerUri(hostname, port);

            try
            {
                var publicServiceUri = serverUri + GetServiceRelativeEndpoint(typeof(IApiService_Public));
                var publicServiceChannelFactory = ConnectToService<IApiService_Public>(publicServiceUri);
                IApiService_Public svcClientApiPublic = publicServiceChannelFactory.CreateChannel();
                try
                {
                    return svcClientApiPublic.Discover(_connectionConfig.CompatibilityComponent, _assemblyVersion.ToString(), _connectionConfig.Compatibility.Value);
                }
                finally
                {
                    WcfUtils.Close((IClientChannel)svcClientApiPublic);
                }
            }
            catch (EndpointNotFoundException e)
            {
                // The fallback runs only in ActiveDirectory mode. Database mode has no path mapped
                // for the old discovery service.
                if (_connectionConfig.IntegrationMode.Value != IntegrationMode.ActiveDirectory)
                {
                    throw;
                }

                Logger.Trace(e, "API service Endpoint not found, probably core < 2.7, retrying with old DiscoveryService.");
                var discoveryServiceUri = serverUri + GetServiceRelativeEndpoint(typeof(IDiscoveryService));
                var discoveryServiceChannelFactory = ConnectToService<IDiscoveryService>(discoveryServiceUri);
                IDiscoveryService svcClientDiscovery = discoveryServiceChannelFactory.CreateChannel();
                try
                {
                    CompatibilityComponent? compatibilityComponent;
                    try
                    {
                        compatibilityComponent = DefaultComponentTypesConversions.ToCompatibilityComponent(_connectionConfig.CompatibilityComponent);
                    }
                    catch (Exception e2)
                    {
                        Logger.Trace(e2, "Cannot convert to CompatibilityComponent: {0}.", _connectionConfig.CompatibilityComponent);
                        // If the conversion fails, the component is treated as absent and only the
                        // call without a component is made.
                        compatibilityComponent = default(CompatibilityComponent?);
                    }

                    if (compatibilityComponent != null)
                    {
                        try
                        {
                            Logger.Trace("Trying with sending compatibilityComponent: {0}", compatibilityComponent);
                            return svcClientDiscovery.Discover(compatibilityComponent.Value, null, _assemblyVersion.ToString(),
                                    _connectionConfig.Compatibility.Value);
                        }
                        catch (FaultException<ExceptionDetail> e2)
                        {
                            Logger.Trace(e2, "Exception thrown while calling old IDiscoveryService.");
                            // A fault whose text names the component is taken to mean the server
                            // rejected it. The method then retries without it. Any other fault is
                            // rethrown.
                            if (ExceptionTextContainsComponentName(e2, compatibilityComponent.Value.ToString()))
                            {
                                Logger.Trace("There is component name in error message");
                                // continue with retry
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    Logger.Trace("Trying without sending compatibilityComponent");
                    return svcClientDiscovery.Discover(null, null, _assemblyVersion.ToString(), _connectionConfig.Compatibility.Value);
                }
                finally
                {
                    WcfUtils.Close((IClientChannel)svcClientDiscovery);
                }
            }
        }

        /// <summary>
        /// Matches any one character, the component name, and any one character, then requires the
        /// two outer characters to be equal. For example, "'Comp'" gives true, "(Comp)" gives
        /// false, and a name at the very start or end of the message gives false. Only the first
        /// occurrence is checked.
        /// </summary>
        private static bool ExceptionTextContainsComponentName(FaultException<ExceptionDetail> e, string componentName)
        {
            var regPattern = "(.)";
            var regex = new Regex(regPattern + Regex.Escape(componentName) + regPattern);

            if (e.Message == null)
            {
                return false;
            }

            var m = regex.Match(e.Message);

            return m.Success && m.Groups.Count == 3 && m.Groups[1].Value == m.Groups[2].Value;
        }

        private string MakeServerUri(string hostname, ushort port)
        {
            var mode = _connectionConfig.IntegrationMode.Value;

            if (hostname.Contains(":"))  // Checking if the ipv6 is not missing the '[]'
            {
                hostname = "[" + hostname + "]";
            }
            switch (mode)
            {
                case IntegrationMode.Database:
                    // Every URI ends with a slash, so the relative endpoints from the maps are
                    // appended directly.
                    return string.Format("{0}://{1}:{2}/",
                        BindingConfig.EnableEndpointSecurity ? "https" : "http",
                        hostname, port.ToString(CultureInfo.InvariantCulture));
                case IntegrationMode.ActiveDirectory:
                    return string.Format("net.tcp://{0}:{1}/",
                        hostname, port.ToString(CultureInfo.InvariantCulture));
                default:
                    throw new Exception("Unhandled mode: " + mode);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for a contract missing from the current mode's map, and
        /// a plain Exception for an unhandled mode.
        /// </summary>
        private string GetServiceRelativeEndpoint(Type serviceType)
        {
            var mode = _connectionConfig.IntegrationMode.Value;
            switch (mode)
            {
                case IntegrationMode.Database:
                    if (!ServiceRelativeEndpointMap_Http.ContainsKey(serviceType))
                    {
                        throw new InvalidOperationException(
                            string.Format("No service endpoint definition found for service type {0}.",
                                          serviceType));
                    }
                    return ServiceRelativeEndpointMap_Http[serviceType];
                case IntegrationMode.ActiveDirectory:
                    if (!ServiceRelativeEndpointMap_Tcp.ContainsKey(serviceType))
                    {
                        throw new InvalidOperationException(
                            string.Format("No service endpoint definition found for service type {0}.",
                                          serviceType));
                    }
                    return ServiceRelativeEndpointMap_Tcp[serviceType];
                default:
                    throw new Exception("Unhandled mode: " + mode);
            }
        }

        private static bool IsCompatible(Version client, Version server)
        {
            // Major and minor must match exactly, and the server build must be at least the client
            // build. For example, client 2.7.5 accepts server 2.7.9 but rejects 2.7.3 and 2.8.0.
            // Revision is ignored.
            return (client.Major == server.Major) && (client.Minor == server.Minor) && (server.Build >= client.Build);
        }
    }
}
