/*
 * License description kinds, each tagged with a StringValue text; NotForResale and Multiple use
 * phrases rather than their member names.
 */
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum LicenseDescription
    {
        [StringValue("")]
        Hide,
        [StringValue("Full")]
        Full,
        [StringValue("Trial")]
        Trial,
        [StringValue("Not for resale")]
        NotForResale,
        [StringValue("Multiple licenses")]
        Multiple
    }
}
