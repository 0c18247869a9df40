/*
 * Ascending data version numbers from 1; the last member, 10, equals
 * DataVersionConstants.DataVersion.
 */
namespace WELVALIA.Constants
{
    public enum DataVersionEnum
    {
        v2_7 = 1,
        v2_7_Hotfix1 = 2,
        v2_7_Hotfix2 = 3,
        v2_8 = 4,
        v3_0 = 5,
        v3_0_Hotfix1 = 6,
        v3_0_Hotfix2 = 7,
        v3_0_Hotfix3 = 8,
        v3_0_Hotfix4 = 9,
        v3_0_Hotfix13 = 10,
    }
}
