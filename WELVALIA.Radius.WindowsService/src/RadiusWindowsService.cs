using NLog;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;

namespace WELVALIA.Radius.WindowsService
{
    /// <summary>
    /// WELVALIA RADIUS Windows Service class
    /// </summary>
    public class RadiusWindowsService : ServiceBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #region Member Variables
        /// <summary>
        /// Windows Service components
        /// </summary>
        IContainer components;

        /// <summary>
        /// Windows Event Log
        /// </summary>
        EventLog eventLog1;

        /// <summary>
        /// Our Radius Server component
        /// </summary>
        private readonly AlrilixRadiusServer myRadiuslt = new AlrilixRadiusServer();

        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor for the Windows Service
        /// </summary>
        public RadiusWindowsService()
        {
            Logger.Debug("Initialising RADIUS server... ");
            // ServiceName is set here, in the constructor, so it is in place before
            // ServiceBase.Run hands this instance to the Service Control Manager.
            this.InitializeComponent();
            Logger.Debug("RADIUS server initialized.");
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            Logger.Info("RADIUS server starting.");

            try
            {
                // Any start failure is logged and rethrown, so the Service Control Manager reports
                // the start as failed instead of marking the service as running.
                this.myRadiuslt.OnStart(args);
            }
            catch (System.Exception ex)
            {
                Logger.Debug("Initialising RADIUS service failed with Exception: " + ex.Message);
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {
            Logger.Info("RADIUS server stopping.");
            // The server is stopped on the same instance that was started in OnStart.
            this.myRadiuslt.OnStop();
        }
        /// <summary>
        /// Clean up any resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose; base.Dispose runs in both
            // cases so ServiceBase can free its own resources.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initialize the service name and log details
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            ServiceName = WELVALIA.Constants.Services.Radius;
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
        }
        #endregion
    }
}
