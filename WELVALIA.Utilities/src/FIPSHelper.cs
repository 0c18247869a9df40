/*
 * Reports whether the Windows FIPS algorithm policy is switched on by reading the Enabled value
 * under the Lsa FIPSAlgorithmPolicy key in HKLM; CurrentOs always selects that one key location.
 */
using Microsoft.Win32;

namespace WELVALIA.Utilities
{
	public static class FIPSHelper
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		private enum State
		{
			Disabled = 0,
			Enabled = 1
		}

		private class RegistryKeys
		{
			public string Key { get; private set; }
			public string Value { get; private set; }

			private RegistryKeys(string key, string value) { Key = key; Value = value; }

			public static RegistryKeys CurrentOs
			{
				get { return RegistryKeys.Win2008; }
			}

			public static readonly RegistryKeys Win2008 = new RegistryKeys(
				@"System\CurrentControlSet\Control\Lsa\FIPSAlgorithmPolicy",
				"Enabled");
		}

		/// <summary>
		/// Determines whether the FIPS algorithm policy is enabled in the registry.
		/// </summary>
		public static bool FIPSEnforced()
		{
			int enabled = 0;
			string valueString = State.Disabled.ToString();
			var rk = Registry.LocalMachine.OpenSubKey(RegistryKeys.CurrentOs.Key);
			if (rk != null) valueString = rk.GetValue(RegistryKeys.CurrentOs.Value).ToString();
			// Only a value that parses to 1 counts as enabled. A missing key leaves the text
			// "Disabled", which fails to parse, logs a warning and yields false.
			if (!int.TryParse(valueString, out enabled)) Logger.Warn("Unable to determine FIPS compliance from value '{0}'.", valueString);
			return 1 == enabled;
		}
	}
}
