/*
 * Holds the display name used for the ADUC property sheet.
 */
namespace WELVALIA.Constants
{
	public class Aduc
	{
		public const string PropertySheetName = "SOLVEREN Secure Authentication";
	}
}
