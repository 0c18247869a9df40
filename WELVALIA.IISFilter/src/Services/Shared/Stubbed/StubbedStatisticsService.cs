/*
 * A statistics service that does nothing: Ping always reports true, and SendEvent discards every
 * event it receives.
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
