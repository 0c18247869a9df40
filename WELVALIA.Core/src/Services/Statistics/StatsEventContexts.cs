/*
 * Statistics event contexts, each mapped by a StringValue attribute to snake-case text, for admin
 * or user, day-to-day or onboarding.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Core.Services.Statistics
{
    public enum StatsEventContexts
    {
        [StringValue("admin_day_to_day")]
        AdminDayToDay,

        [StringValue("admin_onboarding")]
        AdminOnBoarding,

        [StringValue("user_day_to_day")]
        UserDayToDay,

        [StringValue("user_onboarding")]
        UserOnBoarding
    }
}
