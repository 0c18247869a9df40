/*
 * Holds the process-wide default connection config and lazily builds one shared Target from it. It
 * also creates separate Targets and server-health queries from configs merged field by field over
 * that default. One lock guards the default config and target together, and replacing the config
 * disposes the old shared target so that the next Instance read builds a fresh one. Targets
 * returned by InstanceFor are not cached and belong to the caller.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using WELVALIA.Services.Connector.ConnectionConfig;

namespace WELVALIA.Services.Connector {
	/// <summary>
	/// This class acts as a connection manager.
	/// The default connection configuration is cached here and will be used in Connector.Instance.
	/// If you want to use a differenct connection configuration, call Connector.InstanceFor(config).
	/// In a special case you would do things like configured a prioritized server connection and afterwards setup a load-balanced server connection.
	/// Note: While it is possible for classes to have non-static data, I have avoided doing it to keep things simple.
	/// </summary>
	public class Connector {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Default connection configuration.
		/// </summary>
		private static Config defaultConfig;

		/// <summary>
		/// Target that uses the default connection configuration.
		/// </summary>
		private static Target defaultTarget;

		/// <summary>
		/// Guards defaultConfig and defaultTarget as a pair. GetDefaultCompatibility is the one
		/// reader that does not take it.
		/// </summary>
		private static object lockObj = new object();

		/// <summary>
		/// Sets the default connection config.
		/// Also clears defaultTarget, so that it will be recreated on next Instance get.
		/// </summary>
		/// <param name="config"></param>
		public static void SetDefaultConfig(Config config) {
			Logger.Trace("Setting default config: {0}", config);
			lock (lockObj) {
				defaultConfig = config;
				// The old target's channel factories are disposed; a caller still holding that
				// Target keeps the disposed object.
				defaultTarget?.Dispose();
				defaultTarget = null;
			}
		}

		public static int GetDefaultCompatibility()
		{
			// Throws if no default config was set or if its Compatibility is null.
			return defaultConfig.Compatibility.Value;
		}

		/// <summary>
		/// Gets default connection target, defined by default config.
		/// </summary>
		public static Target Instance {
			get {
				lock (lockObj) {
					// Built on the first read after each SetDefaultConfig. If no config was ever
					// set, the Target is constructed with null.
					if (defaultTarget == null)
						defaultTarget = new Target(defaultConfig);
					return defaultTarget;
				}
			}
		}

		/// <summary>
		/// Gets custom connection target, defined by passed config that can be partial - any (or none) parameter in the passed config must be specified as null if not used.
		/// Each item in the config that is not null overrides the default config.
		/// </summary>
		/// <param name="config"></param>
		public static Target InstanceFor(Config config) {
			// Every call builds a new Target with its own channel factories, and the caller is
			// responsible for disposing it.
			return new Target(MergeConfigWithDefault(config));
		}

		/// <summary>
		/// Merges passed config with the current default config, which results in a config that is partially based on config and partially on defaultConfig.
		/// Partial means that the property is taken from config if it is not null, otherwise it defaultConfig is tested.
		/// The result can be used to create a new Target or it can be used as defaultConfig.
		/// </summary>
		private static Config MergeConfigWithDefault(Config config) {
			lock (lockObj) {
				Config result;
				// A null config returns the default object itself, not a copy.
				if (config == null) {
					result = defaultConfig;
				} else {
					if (defaultConfig == null) {
						// Default config is not set, so we can use what we have.
						result = config;
					} else {
						// Merge with default.
						result = new Config {
							IntegrationMode = config?.IntegrationMode != null ? config.IntegrationMode : defaultConfig.IntegrationMode,

							UseDnsForAddress = config?.UseDnsForAddress != null ? config.UseDnsForAddress : defaultConfig.UseDnsForAddress,
							AuthenticationServerAddresses = config?.AuthenticationServerAddresses != null ? config.AuthenticationServerAddresses : defaultConfig.AuthenticationServerAddresses,
							AuthenticationServerAccess = config?.AuthenticationServerAccess != null ? config.AuthenticationServerAccess : defaultConfig.AuthenticationServerAccess,

							CompatibilityComponent = config?.CompatibilityComponent != null ? config.CompatibilityComponent : defaultConfig.CompatibilityComponent,
							Compatibility = config?.Compatibility != null ? config.Compatibility : defaultConfig.Compatibility,
							PreferredService = config?.PreferredService != null ? config.PreferredService : defaultConfig.PreferredService,
							PreferredLanguages = config?.PreferredLanguages != null ? config.PreferredLanguages : defaultConfig.PreferredLanguages,

							AdditionalBehaviors = config?.AdditionalBehaviors != null ? config.AdditionalBehaviors : defaultConfig.AdditionalBehaviors,
						};
					}
				}
				Logger.Trace("Get config, default: {0}, config: {1}, result: {2}", defaultConfig?.ToString() ?? "<not set>", config?.ToString() ?? "<not set>", result);
				return result;
			}
		}

		public static List<Server> GetServersHealth(Config config, string currentServerProcessId, string currentServerUri)
		{
			// Each call creates a fresh finder from the merged config instead of reusing the
			// finder of the default Target.
			var finder = new WelvaliaServiceFinder(MergeConfigWithDefault(config));

			return finder.GetServersHealth(currentServerProcessId, currentServerUri);
		}
	}
}
