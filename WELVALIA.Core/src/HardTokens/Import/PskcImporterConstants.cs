/*
 * Fallback values for token attributes an import leaves out: a placeholder manufacturer and
 * issuer, zero counter and drift, an interval of 30, and a wide UTC validity window.
 */
using System;

namespace WELVALIA.Core.HardTokens.Import
{
	public static class PskcImporterConstants
	{
		public const string DefaultManufacturer = "Undefined";
		public const string DefaultIssuer = "Undefined";

		public const long DefaultCounter = 0L;
		public static readonly DateTime DefaultStartDate = new DateTime (2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public static readonly DateTime DefaultExpiryDate = new DateTime (3000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public const long DefaultTimeInterval = 30L;
		public const long DefaultTimeDrift = 0L;
	}
}
