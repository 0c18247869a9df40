/*
 * Reports whether IIS has ASP.NET 4.5 support by reading the value names under the IIS components
 * registry key and looking for one named aspnet45. Success needs that value to equal "1". A
 * missing or different value is a failure, and any exception while reading the registry becomes a
 * warning asking the user to check by hand.
 */
using System;
using Microsoft.Win32;
using NLog;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	//don't need to check IIS version here - ASP.NET is disabled lower in IIS stack until installation of IIS ASP.NET 4.5 (or later) support
	public class Iis7AspNetPrereq : PrerequisiteBase
	{
		const string IisComponentsRegKey    = @"SOFTWARE\Microsoft\InetStp\Components";
		const string WarningText            = @"Unable to check IIS ASP.NET 4.5 (or later) support. Please make sure IIS ASP.NET 4.5 (or later) application development support is installed.";

		public override string Title { get { return "IIS ASP.NET 4.5 (or later) support"; } }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			Logger.Trace("Getting IIS ASP.NET 4.5 (or later) support");
			try
			{
				var subkeys = RegistryWrapper.GetValueNames64Or32(RegistryHive.LocalMachine, IisComponentsRegKey);
				foreach (var subkey in subkeys)
				{
					Logger.Trace("Found value: {0}", subkey);
					// Names are compared case-insensitively, so AspNet45 and ASPNET45 both match;
					// every other value name is skipped.
					if (subkey.ToLowerInvariant() != "aspnet45") { continue; }

					if (RegistryWrapper.GetValue64Or32(RegistryHive.LocalMachine, IisComponentsRegKey, subkey) == "1")
					{
						return Success;
					}
					else
					{
						// Only the first aspnet45 value is considered; if it is anything other
						// than "1", for example "0", the loop ends and the failure below is
						// returned.
						break;
					}
				}

				return Failure("IIS ASP.NET 4.5 (or later) application development support is not installed. Please install it using Server Manager or Windows features.");
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while checking if IIS ASP.NET 4.5 (or later) support is installed");
				return Warning(WarningText + " It can be installed using Server Manager or Windows features.");
			}
		}
	}
}
