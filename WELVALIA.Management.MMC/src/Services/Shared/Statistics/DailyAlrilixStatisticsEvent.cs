using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Shared.Statistics
{
    /// <summary>
    /// Daily statistics event named daily_alrilix_statistics for the Core component; the base class
    /// gives it Id daily_alrilix_statistics_Core.
    /// </summary>
    public class DailyAlrilixStatisticsEvent : StatsEvent
    {
        public DailyAlrilixStatisticsEvent() : base("daily_alrilix_statistics", "Core")
        {
        
        }       
    }
}
