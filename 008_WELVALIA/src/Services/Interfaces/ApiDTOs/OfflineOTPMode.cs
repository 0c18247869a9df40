using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// The StringValue texts contain spaces and serve for display, so they cannot be parsed back as
    /// member names.
    /// </summary>
    public enum OfflineOTPMode
    {
        [StringValue("Cache")]
        Cache = 0,
        [StringValue("Allow Access")]
        AllowAccess = 1,
        [StringValue("Deny Access")]
        DenyAccess = 2,
        // Names the credential provider proxy uses for the same modes.
        [StringValue("Cache")]
        CacheOTPs = Cache,
        [StringValue("Cache")]
        ReuseLastOTPAndExpectedNextOTP = Cache,
        [StringValue("Cache")]
        IgnoreWhenUserNotCached = Cache,
        [StringValue("Cache")]
        OneTimeOnly = Cache,
        [StringValue("Allow Access")]
        Offline = AllowAccess,
        [StringValue("Deny Access")]
        VerifyIfUserCached = DenyAccess
    }
}
