/*
 * Routes statistics events through the endpoint check of AutoRetryableService, so a stale proxy is
 * replaced before the event is sent.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class StatisticsServiceWithRetry : AutoRetryableService<IStatisticsService>, IStatisticsService
    {
        public StatisticsServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction) { }

        /// <summary>
        /// Each event sent also costs at least one Ping call first.
        /// </summary>
        public void SendEvent(StatsEventData eventData)
        {
            WithAllTheHelpICanGet(() => Service.SendEvent(eventData));
        }
    }
}
