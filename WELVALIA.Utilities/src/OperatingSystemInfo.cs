/*
 * Reports the full operating system name from the Visual Basic ComputerInfo class, or returns
 * "Unknown" after logging any exception it throws.
 */
using System;

namespace WELVALIA.Utilities
{
	public static class OperatingSystemInfo
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static string OperatingSystemName
		{
			get
			{
				try
				{
					return new Microsoft.VisualBasic.Devices.ComputerInfo().OSFullName;
				}
				catch (Exception e)
				{
					Logger.Debug(e, "Error while determining operating system name");
					return "Unknown";
				}
			}
		}
	}
}
