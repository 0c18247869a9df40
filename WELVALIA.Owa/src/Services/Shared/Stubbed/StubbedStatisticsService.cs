/*
 * Reports the statistics service as reachable on every Ping and discards each event given to
 * SendEvent.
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
