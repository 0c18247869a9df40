/*
 * Holds lowercase component type identifiers for the MMC, ADUC and setup components.
 */
namespace WELVALIA.Constants
{
	public class DefaultComponentTypes_ForCompatibility
	{
		public const string MMC = "mmc";
		public const string ADUC = "aduc";
		public const string SETUP = "setup";
	}
}
