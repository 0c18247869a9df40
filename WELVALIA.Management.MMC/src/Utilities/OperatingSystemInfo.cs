/*
 * Gives the full operating system name from the Visual Basic ComputerInfo class, queried on each
 * access; any exception is logged at debug level and "Unknown" is returned.
 */
using System;

using Microsoft.VisualBasic.Devices;

using NLog;

namespace WELVALIA.Utilities
{
	public static class OperatingSystemInfo
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static string OperatingSystemName
		{
			get
			{
				try
				{
					var computerInfo = new ComputerInfo();
					return computerInfo.OSFullName;
				}
				catch (Exception ex)
				{
					Logger.Debug(ex, "Error while determining operating system name");
					return "Unknown";
				}
			}
		}
	}
}
