/*
 * Holds the title text that MultiUserPropertyPage gives its page.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public class Aduc
    {
        public const string PropertySheetName = "SOLVEREN Secure Authentication";
    }
}
