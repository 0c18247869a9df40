/*
 * Determines the integration mode: a non-null override string is converted directly; otherwise the
 * IntegrationMode entry of the computer config file is used.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;

using NLog;

namespace WELVALIA.Utilities
{
	public class IntegrationModeReader
	{
		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static IntegrationMode IntegrationMode(string modeOverride)
		{
			if (modeOverride != null)
			{
				return StringEnums.GetEnumFromStringValue<IntegrationMode>(modeOverride);
			}

			var computerConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
			var mode = computerConfig.GetOrNull("IntegrationMode");
			// Without an override, a missing entry is logged and thrown rather than given a
			// default.
			if (mode == null)
			{
				Logger.Error("Mode not found in computer config file");
				throw new Exception("Mode not found in computer config file");
			}
			return StringEnums.GetEnumFromStringValue<IntegrationMode>(mode);
		}
	}
}
