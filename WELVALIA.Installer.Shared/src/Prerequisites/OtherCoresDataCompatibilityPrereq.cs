/*
 * Blocks installing an Authentication Server when other registered servers use a different data
 * compatibility level. Subclasses supply the server list and the rule for recognising the current
 * computer. The base removes the current computer, splits the rest into reachable servers and
 * servers with errors, and compares each reachable one with this build's level. Newer and then
 * older servers are reported as failures, unreachable servers only give a warning, and an
 * unexpected exception is a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public abstract class OtherCoresDataCompatibilityPrereq : PrerequisiteBase
	{
		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		public override string Title { get { return "Existing Authentication Servers compatibility"; } }

		protected abstract List<Server> GetServers();
		protected abstract bool IsCurrentComputer(string hostname);

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			try
			{
				var allServers = GetServers();
				Logger.Trace("Found {0} servers", allServers.Count);

				// Removing the current computer keeps its own registration out of every comparison
				// below.
				allServers = allServers.Where(s => !IsCurrentComputer(s.Hostname)).ToList();

				Logger.Trace("Found {0} servers other than current", allServers.Count);

				var validServers = allServers.Where(s => !s.HasError).ToList();
				var errorServers = allServers.Where(s => s.HasError).ToList();

				Logger.Trace("Found {0} valid servers", validServers.Count);
				foreach (var validServer in validServers)
				{
					Logger.Trace("Server {0} has dataCompatibility {1}", validServer.Hostname, validServer.DataCompatibility);
				}

				// This build's data level: a reachable server at 11 is reported as newer, one at 9
				// as older, and only 10 passes.
				const int currentDataCompatibility = 10;

				string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

				// Authorization will work
				var newerServers = new List<string>();
				foreach (var server in validServers)
				{
					if (server.DataCompatibility > currentDataCompatibility)
					{
						newerServers.Add(string.Format("{0} ({1})", server.Hostname, server.Version));
					}
				}
				// This is checked before the older servers, so when both kinds exist only the
				// newer ones are reported.
				if (newerServers.Count > 0)
				{
					return Failure(string.Format("You are about to install Authentication Server version {0}, but newer Authentication Servers are already installed on this domain: {1}. Please use the newer version of the installer.", currentVersion, string.Join(", ", newerServers)));
				}

				// Authorization won't work at all
				var olderServers = new List<string>();
				foreach (var server in validServers)
				{
					if (server.DataCompatibility < currentDataCompatibility)
					{
						olderServers.Add(string.Format("{0} ({1})", server.Hostname, server.Version));
					}
				}
				if (olderServers.Count > 0)
				{
					return Failure(string.Format("Older version of the Authentication Servers are installed and running on this domain: {0}. Please stop these servers while the new Authentication Server is being installed and afterwards upgrade your old servers to the newest version as well.", string.Join(", ", olderServers)));
				}

				// Reached only when every reachable server matches, so unreachable servers never
				// hide an incompatibility.
				if (errorServers.Count > 0)
				{
					Logger.Trace("Found {0} invalid servers", errorServers.Count);
					var errorServerNames = new List<string>();
					foreach (var server in errorServers)
					{
						errorServerNames.Add(server.Hostname);
					}
					// Cannot check authorization - warning
					return Warning(string.Format("Some Authentication Servers which are registered on this domain cannot be reached: {0}. Please make sure that they are not running during the installation process. To start them again you will need to upgrade them after the installation finishes.", string.Join(", ", errorServerNames)));
				}

				return Success;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unhandled exception while attempting to check existing Authentication Servers compatibility");
				// An unexpected error, such as one thrown by GetServers, is reported as a failure
				// rather than a warning.
				return Failure("Error while performing existing Authentication Servers compatibility check.");
			}
		}
	}
}
