/*
 * Defines a stats event whose name is fixed to daily_alrilix_statistics and whose component is
 * fixed to Core.
 */
namespace WELVALIA.Services.Shared.Statistics
{
    public class DailyAlrilixStatisticsEvent : StatsEvent
    {
        public DailyAlrilixStatisticsEvent() : base("daily_alrilix_statistics", "Core")
        {
        }
    }
}
