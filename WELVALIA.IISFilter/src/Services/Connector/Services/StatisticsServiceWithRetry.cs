/*
 * Forwards statistics events to the IStatisticsService behind the AutoRetryableService base
 * through WithAllTheHelpICanGet. The event data object is captured by reference and passed on as
 * is.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class StatisticsServiceWithRetry : AutoRetryableService<IStatisticsService>, IStatisticsService
    {
        public StatisticsServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public void SendEvent(StatsEventData eventData)
        {
            WithAllTheHelpICanGet(() => Service.SendEvent(eventData));
        }
    }
}
