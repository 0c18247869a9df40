/*
 * Determines the integration mode, using a caller-supplied override first and otherwise reading
 * the IntegrationMode entry from the computer config file.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Utilities
{
	public class IntegrationModeReader
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static IntegrationMode IntegrationMode(String modeOverride)
		{
			if (modeOverride != null) return StringEnums.GetEnumFromStringValue<IntegrationMode>(modeOverride);
			var config = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
			var modeValue = config.GetOrNull("IntegrationMode");
			// A missing entry is logged and thrown rather than defaulted, so callers never get an
			// implicit mode.
			if (modeValue == null)
			{
				Logger.Error("Mode not found in computer config file");
				throw new Exception("Mode not found in computer config file");
			}
			return StringEnums.GetEnumFromStringValue<IntegrationMode>(modeValue);
		}
	}
}
