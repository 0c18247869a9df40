/*
 * Accepts statistics calls and does nothing with them: Ping always reports true and SendEvent
 * discards the data.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedStatisticsService : IStatisticsService
    {
        public bool Ping()
        {
            return true;
        }

        public void SendEvent(StatsEventData eventData)
        {
        }
    }
}
