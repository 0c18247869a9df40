/*
 * License programs whose StringValue texts match LicenseDescription's Full, Trial and NotForResale
 * texts.
 */
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum LicenseProgram
    {
        [StringValue("Full")]
        Full,
        [StringValue("Trial")]
        Trial,
        [StringValue("Not for resale")]
        NotForResale
    }
}
