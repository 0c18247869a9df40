/*
 * Finds a Remote Web Access site by probing three fixed install folders and taking the first that
 * exists, together with whether that location uses fake files. The chosen root is passed to the
 * base's process model check, which gives the task result. The WebRoot and UsesFakeFiles getters
 * return the stored values unless the outcome is Unknown or Failure.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using NLog;
using System;
using System.IO;
using System.Linq;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
	public class RemoteWebAccessPrereq : WebAppPrerequisiteBase
	{
		/// <summary>
		/// Pairs a candidate web root with the UsesFakeFiles flag reported when that root is
		/// chosen.
		/// </summary>
		private class VersionInfo
		{
			public string WebRoot { get; set; }
			public bool UsesFakeFiles { get; set; }
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private string _webRoot;
		private bool _usesFakeFiles;

		public RemoteWebAccessPrereq(DomainHelper domainHelper) : base(domainHelper)
		{
		}

		public override string Title
		{
			get { return "Remote Web Access"; }
		}

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			var websiteVersionInfo = GetWebsiteVersionInfo();

			if (websiteVersionInfo == null)
				return Failure("Remote Web Access is not installed.");

			Logger.Trace("Found Remote Web Access installed at '{0}'", websiteVersionInfo.WebRoot);
			// Both fields are stored before the process model check, so the getters return them
			// when that check ends in Success or Warning.
			_webRoot = websiteVersionInfo.WebRoot;
			_usesFakeFiles = websiteVersionInfo.UsesFakeFiles;

			return CheckProcessModel(_webRoot);
		}

		private static VersionInfo GetWebsiteVersionInfo()
		{
			// Candidates are tried in order, and FirstOrDefault keeps the first existing folder,
			// or null if none exists, which ExecuteInternal reports as not installed. Example: if
			// only the second folder exists, UsesFakeFiles is true. The paths are absolute on
			// drive C, not built from the Program Files location.
			var websiteVersionInfos = new[]
			{
				new VersionInfo
				{
					WebRoot = @"C:\Program Files\Windows Server\Bin\WebApps\RemoteAccess",
					UsesFakeFiles = false
				},
				new VersionInfo
				{
					WebRoot = @"C:\Program Files\Windows Small Business Server\Bin\WebApp\RemoteAccess",
					UsesFakeFiles = true
				},
				new VersionInfo
				{
					WebRoot = @"C:\Program Files\Windows Small Business Server\Bin\webapp\Remote",
					UsesFakeFiles = false
				}

			};

			return websiteVersionInfos.FirstOrDefault(x => Directory.Exists(x.WebRoot));
		}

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

		/// <summary>
		/// Gated like WebRoot, so it throws while the outcome is Unknown or Failure.
		/// </summary>
		public bool UsesFakeFiles
		{
			get
			{
				if (Outcome == TaskOutcome.Unknown || Outcome == TaskOutcome.Failure)
					throw new InvalidOperationException(
						"The UsesFakeFiles cannot be determined if the evaluation outcome was not successful.");

				return _usesFakeFiles;
			}
		}
	}
}
