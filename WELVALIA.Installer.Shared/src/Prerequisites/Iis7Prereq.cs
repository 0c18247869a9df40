/*
 * Requires IIS 7 or later by reading the version string from the IIS registry key. A missing value
 * means IIS is not installed and fails the check, while a version that cannot be read or parsed
 * gives a warning instead.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using NLog;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class Iis7Prereq : PrerequisiteBase
	{
		const string IisRegKey = @"SOFTWARE\Microsoft\InetStp";
		const string IisRegValue_Version = "VersionString";
		public override string Title { get { return "Internet Information Services (IIS) installed"; } }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private static Regex versionRegex = new Regex(@"^[0-9]+(\.[0-9]+)*$");

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			try
			{
				Logger.Trace("Getting IIS version");
				var versionStr = RegistryWrapper.GetValue64Or32(RegistryHive.LocalMachine, IisRegKey, IisRegValue_Version);
				if (versionStr == null)
				{
					return Failure("IIS is not installed.");
				}
				Logger.Trace("IIS version string: {0}", versionStr);
				// The string is split on whitespace and exactly one token must be a dotted number;
				// "Version 10.0" yields "10.0". Zero or several such tokens make Single throw,
				// which ends in the warning below.
				var version = versionStr.Split().Where(x => versionRegex.Match(x).Success).Single();
				Logger.Trace("IIS version: {0}", version);
				// Only the major part is compared: "10.0" gives 10 and passes, while "6.1" gives 6
				// and fails.
				if (Convert.ToUInt32(version.Split('.')[0]) < 7)
				{
					return Failure("IIS version 7 or later is required.");
				}
				else { return Success; }
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while checking if IIS is installed");
				return Warning("Unable to check IIS version. Please make sure IIS 7 or later is installed.");
			}
		}
	}
}
