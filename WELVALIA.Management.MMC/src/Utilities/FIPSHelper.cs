/*
 * Reports whether the machine's FIPS algorithm policy is enabled by reading the Enabled value
 * under the LSA FIPSAlgorithmPolicy registry key; CurrentOs always returns that one key.
 */
using Microsoft.Win32;
using NLog;

namespace WELVALIA.Utilities
{
	public static class FIPSHelper
	{
		private enum State
		{
			Disabled = 0,
			Enabled = 1
		}

		/// <summary>
		/// Contains the registry key and value which indicates the OS FIPS Compliance status
		/// </summary>
		private class RegistryKeys
		{
			public string Key { get; private set; }
			public string Value { get; private set; }

			private RegistryKeys(string key, string value)
			{
				Key = key;
				Value = value;
			}

			public static RegistryKeys CurrentOs
			{
				get { return Win2008; }
			}

			public static readonly RegistryKeys Win2008 = new RegistryKeys(
				@"System\CurrentControlSet\Control\Lsa\FIPSAlgorithmPolicy",
				@"Enabled");
		}

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static bool FIPSEnforced()
		{
			int clientRequested = 0;
			State fipsValue = State.Disabled;
			string RegFIPSValue = fipsValue.ToString();
			// A missing key leaves the text "Disabled", which fails int parsing, logs a warning
			// and gives false. A key without the value makes GetValue return null, and ToString
			// then throws to the caller. Only a value that parses as 1 gives true.
			RegistryKey fipsKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.CurrentOs.Key);
			if (fipsKey != null)
				RegFIPSValue = fipsKey.GetValue(RegistryKeys.CurrentOs.Value).ToString();
			if (!int.TryParse(RegFIPSValue, out clientRequested))
				Logger.Warn("Unable to determine FIPS compliance from value '{0}'.", RegFIPSValue);
			return clientRequested == (int)State.Enabled;
		}
	}
}
