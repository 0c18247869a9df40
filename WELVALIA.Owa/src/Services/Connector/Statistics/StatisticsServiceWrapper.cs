/*
 * Sends statistics events on a best-effort basis. Any exception thrown while sending is logged as
 * a warning and not passed to the caller.
 */
using System;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Connector.Statistics
{
    public class StatisticsServiceWrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IStatisticsService _service;

        public StatisticsServiceWrapper(IStatisticsService statisticsService)
        {
            _service = statisticsService;
        }

        public void SendEvent(StatsEvent statsEvent)
        {
            try
            {
                _service.SendEvent(statsEvent.EventData);
            }
            catch (Exception e)
            {
                // If statsEvent or its EventData is null, the first access throws and is caught
                // here. Reading the name then fails too, and the warning uses "(null)".
                String eventName;
                try
                {
                    eventName = statsEvent.EventData.Name;
                }
                catch (Exception e2)
                {
                    Logger.ErrorException("Could not determine event name", e2);
                    eventName = "(null)";
                }

                Logger.WarnException(String.Format("Unable to send statistical event '{0}'", eventName), e);
            }
        }
    }
}
