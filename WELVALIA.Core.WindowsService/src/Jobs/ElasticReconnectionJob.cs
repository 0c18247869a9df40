/*
 * Quartz job that calls SetElasticClient(false) on the resolved IReportEvents and skips the call
 * when resolution returns null. The trace line is written even when reporting was null, and
 * exceptions are logged, not rethrown.
 */
using WELVALIA.Core.Reporting;
using NLog;
using Quartz;
using System.Threading.Tasks;
using System;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class ElasticReconnectionJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var reporting = NinjectKernel.Get<IReportEvents>();
                if (reporting != null)
                {
                    reporting.SetElasticClient(false);
                }

                Logger.Trace("ElasticReconnectionJob executed");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while executing ElasticReconnectionJob");
            }
        }
    }
}
