/*
 * Lists three offline modes, each with a text form that can differ from its name, e.g. AllowAccess
 * is "Allow Access".
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum OfflineOTPMode
    {
        [StringValue("Cache")]
        Cache = 0,
        [StringValue("Allow Access")]
        AllowAccess = 1,
        [StringValue("Deny Access")]
        DenyAccess = 2
    }
}
