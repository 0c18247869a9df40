/*
 * Sends statistics events through an IStatisticsService while making sure a failed send never
 * reaches the caller. Every exception from the send is caught and logged as a warning that
 * includes the event name when it can be read.
 */
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Statistics
{
    public class StatisticsServiceWrapper
    {
        private readonly IStatisticsService _service;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public StatisticsServiceWrapper(IStatisticsService statisticsService)
        {
            this._service = statisticsService;
        }

        /// <summary>
        /// Trace with statsEvent null: reading EventData throws inside the first try, the catch
        /// then fails again reading the name, logs that error, and the warning reports the event as
        /// '(null)'.
        /// </summary>
        public void SendEvent(StatsEvent statsEvent)
        {
            try
            {
                _service.SendEvent(statsEvent.EventData);
            }
            catch (System.Exception e)
            {
                string name;
                // The name lookup has its own try because the failure being handled may come from
                // EventData itself, and a throw here would escape the outer catch.
                try
                {
                    name = statsEvent.EventData.Name;
                }
                catch (System.Exception nameException)
                {
                    Logger.ErrorException("Could not determine event name", nameException);
                    name = "(null)";
                }

                Logger.WarnException(string.Format("Unable to send statistical event '{0}'", name), e);
            }
        }
    }
}
