/*
 * Sends statistics events through an IStatisticsService without letting a failure reach the
 * caller: any exception is logged as a warning and swallowed.
 */
using System;

using WELVALIA.Services.Interfaces.Services;

using NLog;
using NLog.Fluent;

namespace WELVALIA.Services.Shared.Statistics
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
            catch (Exception ex)
            {
                string name;
                // Reading the event name is guarded as well. If that fails, the error is logged,
                // and the warning still appears with the label (null).
                try
                {
                    name = statsEvent.EventData.Name;
                }
                catch (Exception evex)
                {
                    Logger.ErrorException("Could not determine event name", evex);
                    name = "(null)";
                }
                Logger.WarnException(string.Format("Unable to send statistical event '{0}'", name), ex);
            }
        }
    }
}
