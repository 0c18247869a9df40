/*
 * Detects Remote Desktop Web Access. It requires a Windows version not below Vista, a registry
 * version starting with "6." and an existing web folder under SystemRoot that matches the OS. The
 * folder is stored and passed to the base's process model check, whose result becomes the task
 * result. WebRoot then returns it unless the outcome is Unknown or Failure.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using Microsoft.Win32;
using NLog;
using System;
using System.IO;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
	public class RemoteDesktopWebPrereq : WebAppPrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private string _webRoot;

		public RemoteDesktopWebPrereq(DomainHelper domainHelper) : base(domainHelper)
		{
		}

		public override string Title
		{
			get { return "Remote Desktop Web Access"; }
		}

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			var version = Environment.OSVersion.Version;
			if (version.LessThan(WindowsVersions.Vista))
				return Failure("Remote Desktop Web Access is not supported on this operating system.");

			var rdWebVersion = GetRdWebVersion();
			
			if (String.IsNullOrEmpty(rdWebVersion))
				return Failure("Remote Desktop Web Access is not installed.");

			Logger.Trace("Found Remote Desktop Web Access version '{0}'.", rdWebVersion);

			// Only 6.x versions pass. Example: 6.1.7601 is accepted, while 10.0.14393 fails with
			// the unsupported-version message.
			if (!rdWebVersion.StartsWith("6."))
				return Failure(String.Format("Remote Desktop Web Access version {0} is not supported.", rdWebVersion));

			// Versions above Vista use Web\RDWeb\Pages under SystemRoot; otherwise Web\ts is used.
			var couldBeWebrootString = String.Format(
				version.GreaterThan(WindowsVersions.Vista)
					? @"{0}\Web\RDWeb\Pages"
					: @"{0}\Web\ts",
				Environment.GetEnvironmentVariable("SystemRoot"));

			if (!Directory.Exists(couldBeWebrootString))
			{
				Logger.Warn("Remote Desktop Web Access version '{0}' should be installed, but folder '{1}' does not exist.", rdWebVersion, couldBeWebrootString);
				return Failure("Remote Desktop Web Access is not installed.");
			}

			_webRoot = couldBeWebrootString;

			return CheckProcessModel(_webRoot);
		}

		private static string GetRdWebVersion()
		{
			return RegistryWrapper.GetValue64Or32(RegistryHive.LocalMachine,
					@"SOFTWARE\Microsoft\Terminal Server Web Access\IsInstalled", "Version");
		}

		/// <summary>
		/// This accessor rejects only Unknown and Failure, so Success and any other outcome, such
		/// as Warning, return the stored root.
		/// </summary>
		public string WebRoot
		{
			get
			{
				if (Outcome == TaskOutcome.Unknown || Outcome == TaskOutcome.Failure)
					throw new InvalidOperationException(
						"The WebRoot cannot be determined if the evaluation outcome was not successful.");

				return _webRoot;
			}
		}
	}
}
