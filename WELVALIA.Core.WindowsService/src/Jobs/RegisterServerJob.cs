/*
 * Quartz job that builds this server's info from the auth API port in BindingConfig and saves it
 * to the servers storage on every run. There is no exception handling, so failures reach Quartz.
 */
using WELVALIA.Core.Servers;
using WELVALIA.Core.Storage;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class RegisterServerJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            var storageProvider = NinjectKernel.Get<IStorageProvider>();
            var storage = storageProvider.Get();
            var servers = storage.servers;

            // save the server info
            var serverInfo = ThisServerInfo.Create(BindingConfig.AlrilixAuthApiServicePort);
            servers.SaveServer(serverInfo);
        }
    }
}
