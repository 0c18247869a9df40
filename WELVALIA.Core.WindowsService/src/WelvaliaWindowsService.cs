using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.ServiceProcess;

namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Adapts WelvaliaCoreService to the Windows service control manager. Start and stop requests are
    /// passed straight through to the wrapped core service.
    /// </summary>
    public class WelvaliaWindowsService : ServiceBase
    {
        private readonly WelvaliaCoreService _welvaliaServer;
        private IContainer components;

        public WelvaliaWindowsService(WelvaliaCoreService welvaliaServer)
        {
            _welvaliaServer = welvaliaServer;
            InitializeComponent();
        }
        
        /// <summary>
        /// Set things in motion so your service can do its work.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _welvaliaServer.Start();
        }

        protected override void OnStop()
        {
            if (_welvaliaServer != null)
            {
                _welvaliaServer.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Also creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "SOLVEREN Secure Authentication";
        }
    }
}
