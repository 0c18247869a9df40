using System;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using NLog;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Windows service queries and control by service name.
    /// </summary>
    public static class ServiceUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly TimeSpan StatusTimeout = TimeSpan.FromMinutes(2);

        public static bool ServiceInstalled(string serviceName)
        {
            return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A service that is not installed counts as not running.
        /// </summary>
        public static bool ServiceRunning(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName) || !ServiceInstalled(serviceName))
                return false;
            using (var sc = new ServiceController(serviceName))
            {
                return sc.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// Stops the service if it runs, then starts it and waits until it is running.
        /// </summary>
        public static void RestartService(string serviceName)
        {
            Logger.Info("Restarting service: {0}", serviceName);
            using (var sc = new ServiceController(serviceName))
            {
                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                {
                    sc.Stop();
                }
                sc.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
            }
            Logger.Info("Service restarted: {0}", serviceName);
        }

        /// <summary>
        /// Stops the service and waits until it has stopped; false when that fails.
        /// </summary>
        public static bool StopService(string serviceName)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                    }
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to stop service {0}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Starts the service and waits until it runs; false when that fails.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        sc.Start();
                    }
                    sc.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to start service {0}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// The account the service logs on as (Win32_Service.StartName), or null when the service
        /// is not installed or cannot be queried.
        /// </summary>
        public static string GetServiceLogOnName(string serviceName)
        {
            try
            {
                string queryString = string.Format("SELECT StartName FROM Win32_Service WHERE Name = {0}", WmiHelper.QuoteAndEscapeWmiParam(serviceName));
                using (var searcher = new ManagementObjectSearcher(new SelectQuery(queryString)))
                using (var results = searcher.Get())
                {
                    foreach (ManagementObject service in results)
                    {
                        return service["StartName"] as string;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("Unable to get log-on name of service {0}: {1}", serviceName, ex.Message);
            }
            return null;
        }
    }
}
