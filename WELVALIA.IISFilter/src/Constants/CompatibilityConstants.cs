/*
 * Holds one integer compatibility value per component; every component listed carries the same
 * value, 10.
 */
namespace WELVALIA.Constants
{
	public class CompatibilityConstants
	{
		public const int CREDENTIAL_PROVIDER_PROXY = 10;
		public const int MMC = 10;
		public const int ADUC = 10;
		public const int IIS_FILTER = 10;
		public const int RADIUS = 10;
		public const int ADFS_ADAPTER = 10;
		public const int SETUP = 10;
		public const int IDENTITY_PROVIDER_CONNECTOR = 10;
	}
}
