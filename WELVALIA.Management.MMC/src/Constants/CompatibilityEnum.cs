/*
 * Numbered compatibility levels, ascending from 1; the top member equals
 * DataVersionConstants.DataCompatibility, 10.
 */
namespace WELVALIA.Constants
{
    public enum CompatibilityEnum
    {
        v2_4 = 1,
        v2_5 = 2,
        v2_6 = 3,
        v2_7_and_2_7_Hotfix1 = 4,
        v2_7_Hotfix2 = 5,
        v2_8 = 6,
        v3_0 = 7,
        v3_0_Hotfix1 = 8,
        v3_0_Hotfix2 = 9,
        v3_0_Hotfix3 = 10,
    }
}
