/*
 * Hosts CpProxyService as a Windows service, passing the Service Control Manager's start and stop
 * requests to the one instance it owns.
 */
using System.ServiceProcess;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService {
    /// <summary>
    /// Runs the proxy service under the Service Control Manager.
    /// </summary>
    public class CpProxyWindowsService : ServiceBase {
        /// <summary>
        /// Created with the service object, so OnStart and OnStop reach the same instance.
        /// </summary>
        private readonly CpProxyService _service = new CpProxyService();

        public CpProxyWindowsService() {
            ServiceName = Constants.Services.CPProxy;
        }

        protected override void OnStart(string[] args) {
            _service.Start();
        }

        protected override void OnStop() {
            _service.Stop();
        }
    }
}
