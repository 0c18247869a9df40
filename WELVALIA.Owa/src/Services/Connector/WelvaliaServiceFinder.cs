/*
 * Finds a reachable server through SRV records and opens WCF net.tcp channels to its services.
 * FindService resolves the server address, appends the relative endpoint for the requested
 * interface and creates a channel. The address is looked up once and cached until a caller asks
 * for a refresh. Each SRV target is probed through the discovery service, and the first one whose
 * version equals this assembly's informational version is chosen. The last lookup's records and
 * the chosen address stay in fields that GetServersHealth reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Security;
using ARSoft.Tools.Net.Dns;
using WELVALIA.Constants;
using WELVALIA.Services.Connector.SrvLookup;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Services.Connector
{
	public class WelvaliaServiceFinder
	{
		private static string _assemblyVersion;
		private string _welvaliaServerAddress;
		private readonly ISrvLibrary _srvLibrary;

		private List<SrvRecord> _srvRecords;

		public WelvaliaServiceFinder(ISrvLibrary srvLibrary)
		{
			_srvLibrary = srvLibrary;
		}

		public TService FindService<TService>(bool refreshDiscovery = false)
		{
			return ConnectToService<TService>(FindWelvaliaServerAddress(refreshDiscovery) + GetServiceRelativeEndpoint(typeof (TService)));
		}

		private static TService ConnectToService<TService>(string url)
		{
			Logger.Trace("Connecting to {0} on  {1}.", typeof (TService), url);
			var binding = new NetTcpBinding();

			if (BindingConfig.EnableEndpointSecurity)
			{
				binding.Security.Mode = SecurityMode.Message;
				binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;

				var uri = (new Uri(url));
				var host = uri.Host.ToLowerInvariant();
				if (host.Equals("localhost"))
				{
					host = Environment.MachineName.ToLowerInvariant();
				}
				var spn = string.Format("{0}/{1}", "ESETSECAUTH", host);
				Logger.Trace("Using SPN : " + spn);
				var identity = EndpointIdentity.CreateSpnIdentity(spn);

				var endPoint = new EndpointAddress(uri, identity);

				ChannelFactory<TService> channelFactory = new ChannelFactory<TService>(binding, endPoint);
				// With NTLM disallowed, Windows authentication must use Kerberos, which relies on
				// the SPN identity set above.
				channelFactory.Credentials.Windows.AllowNtlm = false;

				return channelFactory.CreateChannel();
			}
			
			Logger.Warn("No service security activated.");
			binding.Security.Mode = SecurityMode.None;
			ChannelFactory<TService> channelFactory2 = new ChannelFactory<TService>(binding, url);
			return channelFactory2.CreateChannel();
		}

		private string FindWelvaliaServerAddress(bool refresh = false)
		{
			// A lookup runs when nothing is cached or when refresh is true. If no server passes,
			// GetOrElse throws WelvaliaNoContactableServerException before the assignment
			// completes, so the previously cached address stays in the field.
			if (_welvaliaServerAddress == null || refresh)
			{
				_welvaliaServerAddress = GetServerFromSrvRecords().GetOrElse(
					() => { throw new WelvaliaNoContactableServerException("No reachable servers found."); });

				Logger.Info("Determined server with address: {0}", _welvaliaServerAddress);
			}
			return _welvaliaServerAddress;
		}

		private Option<string> GetServerFromSrvRecords()
		{
			// This is the only place _srvRecords is assigned, so GetServersHealth reports on the
			// set from the latest lookup.
			_srvRecords = _srvLibrary.Lookup(WELVALIAConstants.WELVALIASrvName, null);

			if (_srvRecords.Count == 0)
			{
				Logger.Warn("No SRV records returned for {0}", WELVALIAConstants.WELVALIASrvName);
			}

			//will always connect to first available so order doesn't matter
			foreach (var record in _srvRecords)
			{
				var hostname = record.Target;
				var port = record.Port;

				if (TestServer(hostname, port))
				{
					return new Some<string>(MakeServerUri(hostname, port));
				}
			}

			// None is returned for an empty record list or when every server failed without an
			// WelvaliaException.
			return new None<string>();
		}

		public List<Server> GetServersHealth()
		{
			var list = new List<Server>();
			// Relies on records from an earlier discovery. Each server is queried on its own, and
			// an exception is stored through SetException instead of being thrown, so a failing
			// host still gets an entry.
			foreach (var server in _srvRecords.Select(@record => new Server(@record.Target, @record.Port)))
			{
				try
				{
					server.Version = GetServerVersion(server.Hostname, server.Port);
					server.IsActive = MakeServerUri(server.Hostname, server.Port).Equals(_welvaliaServerAddress,
						StringComparison.InvariantCultureIgnoreCase);
				}
				catch (Exception ex)
				{
					server.SetException(ex);
				}
				list.Add(server);
			}
			return list;
		}

		private static bool TestServer(string hostname, ushort port, bool throwAllExceptions = false)
		{
			try
			{
				var serverVersion = GetServerVersion(hostname, port);

				// The strings must match exactly, so "2.1" against "2.1.0" counts as a mismatch. A
				// string that does not parse as a Version throws an exception that is not a
				// WelvaliaException, which lands in the general catch and gives false.
				if (!serverVersion.Equals(AssemblyVersion, StringComparison.InvariantCulture))
				{
					throw new WelvaliaServerVersionMismatchException(new Version(AssemblyVersion), new Version(serverVersion));
				}

				return true;
			}
			catch (WelvaliaException)
			{
				// WelvaliaException covers version mismatch and access denied. It is rethrown so
				// discovery stops at once instead of trying the next server.
				throw; //no need to consider all other servers - welvalia couldn't start
			}
			catch (Exception ex)
			{
				Logger.ErrorException(
					string.Format("Could not connect to endpoint at \"{0}\" on port {1}. {2}", hostname,
						port.ToString(CultureInfo.InvariantCulture), ex.StackTrace), ex);

				Logger.Debug("Exception is a {0}", ex.GetType().ToString());
				// When throwAllExceptions is true, connection errors are rethrown instead of
				// letting discovery move on to the next record.
				if (throwAllExceptions)
				{
					throw;
				}
			}
			return false;
		}


		private static string GetServerVersion(string hostname, ushort port)
		{
			var serverBaseEndpoint = MakeServerUri(hostname, port);
			var serverDiscoveryEndpoint = serverBaseEndpoint + GetServiceRelativeEndpoint(typeof(IDiscoveryService));

			var serviceToCall = ConnectToService<IDiscoveryService>(serverDiscoveryEndpoint);

			try
			{
				var responsObj = serviceToCall.Discover();
				return responsObj.ServerVersion;
			}
			catch (SecurityAccessDeniedException ex)
			{
				Logger.TraceException("Access denied while accessing Discovery Service", ex);
				// Access denied becomes an WelvaliaException, so TestServer stops discovery instead of
				// skipping the server.
				throw new WelvaliaManagementServiceAccessDeniedException();
			}
			finally
			{
				// The channel is released on every path. A faulted channel is aborted because
				// Close throws on it, and a failing Close falls back to Abort.
				var channel = serviceToCall as ICommunicationObject;
				if (channel != null)
				{
					try
					{
						if (channel.State == CommunicationState.Faulted)
						{
							channel.Abort();
						}
						else
						{
							channel.Close();
						}
					}
					catch (Exception)
					{
						channel.Abort();
					}
				}
			}
		}

		private static string MakeServerUri(string hostname, ushort port)
		{
			// The trailing slash lets endpoint names be appended directly; the port is formatted
			// with the invariant culture.
			return string.Format("net.tcp://{0}:{1}/", hostname, port.ToString(CultureInfo.InvariantCulture));
		}

		private static readonly Dictionary<Type, string> ServiceRelativeEndpointMap = new Dictionary<Type, string>
		{
			{typeof(IDiscoveryService), "DiscoveryService"},
			{typeof(IAuthenticationService), "AuthenticationService"},
			{typeof(ISettingsService), "SettingsService"},
			{typeof(ILicensingService), "LicensingService"},
			{typeof(IStatisticsService), "StatisticsService"},
		};

		private static string GetServiceRelativeEndpoint(Type serviceType)
		{
			if (!ServiceRelativeEndpointMap.ContainsKey(serviceType))
			{
				throw new InvalidOperationException(string.Format("No service endpoint definition found for service type {0}.", serviceType));
			}
			return ServiceRelativeEndpointMap[serviceType];
		}

		private static string AssemblyVersion
		{
			get
			{
				// The value is read once and cached in a static field. Single() throws unless
				// exactly one AssemblyInformationalVersionAttribute is present.
				if (_assemblyVersion == null)
				{
					var attr =
						(AssemblyInformationalVersionAttribute)
							Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (AssemblyInformationalVersionAttribute), true).Single();

					_assemblyVersion = attr.InformationalVersion;
				}
				return _assemblyVersion;
			}
		}

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
	}
}
