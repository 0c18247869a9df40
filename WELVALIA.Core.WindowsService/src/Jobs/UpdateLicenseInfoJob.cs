/*
 * Calls GetLicenseStateDetail(true) on the licensing service each run and discards the result;
 * nothing is caught here, so any exception reaches the scheduler.
 */
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class UpdateLicenseInfoJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            var licenseService = NinjectKernel.Get<ILicensingService>();
            licenseService.GetLicenseStateDetail(true);
        }
    }
}
