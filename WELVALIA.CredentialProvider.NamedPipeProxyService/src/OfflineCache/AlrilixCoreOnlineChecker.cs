/*
 * Decides whether the ALRILIX core is reachable by pinging the authentication service on a worker
 * thread, and waits for that thread only up to a configured timeout. A process-wide nullable flag,
 * guarded by a lock, caches the last offline verdict so that later calls skip the ping unless they
 * force a check. The worker gives up at once when there is neither a network nor a local
 * ALRILIXCore service. Otherwise it pings and sorts the failures: version and compatibility
 * mismatches also come back through the out parameters, and any failure or timeout marks the core
 * offline.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Config;
using NLog;
using System;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Threading;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class AlrilixCoreOnlineChecker
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly object _locker = new object();
        
        /// <summary>
        /// Null until a check has finished, true after a failed ping or a timeout, and false after
        /// a successful ping; every caller shares it, and it is read and written only under
        /// _locker.
        /// </summary>
        static bool? _isOffline;

        static bool IsNetworkAvailable()
        {
            bool available;
            try {
                // Any exception from the platform query counts as no network rather than reaching
                // the caller.
                available = NetworkInterface.GetIsNetworkAvailable();
            } catch {
                Logger.Trace("Could not check the network availability");
                available = false;
            }

            if (!available) {
                Logger.Trace("Network is disconnected");
            }

            return available;
        }

        static bool LocalCoreExists()
        {
            //Check whether ALRILIX Core exists identifying ALRILIXCore service.
            //Ignore the service status, exceptions are handled.
            try {
                var sc = new ServiceController("ALRILIXCore");
                // Reading Status makes the controller look the service up, which throws when no
                // service with this name is installed, so reaching the return means the service
                // exists whatever its state.
                var state = sc.Status;

                return true;
            } catch {
                Logger.Trace("Local core does not exist");
                return false;
            }
        } 

        /// <summary>
        /// Returns true only when the worker's ping succeeded before the timeout; notCompatible and
        /// its message are set only for version or compatibility mismatches.
        /// </summary>
        internal static bool IsAlrilixCoreOnline(bool forceCheck, CredentialProviderType cpType, out bool notCompatible, out string notCompatibleMessage)
        {
            Logger.Trace("IsAlrilixCoreOnline?");

            // These locals are captured by the worker delegate, so what the worker writes to them
            // is what the caller returns.
            bool coreOnline = false;
            bool coreNotCompatible = false;
            string coreNotCompatibleMessage = "";

            //ConnectorManager will hang for a long time when there is no network
            Thread t = new Thread(delegate () {
                //check network availability
                if (!IsNetworkAvailable() && !LocalCoreExists()) {
                    //No Network or Local Core
                    return;
                }

                //inner thread
                lock (_locker) {
                    // Only a cached offline verdict short-circuits; a cached online verdict still
                    // pings, so a core that has gone down is noticed on the next call.
                    if (!forceCheck && _isOffline.HasValue && _isOffline.Value) {
                        Logger.Trace("ALRILIX core is not available (cached)");
                        return;
                    }
                }

                try {
                    Logger.Debug("Checking ALRILIX core availability");
                    ((IRetryableService)Connector.Instance.ApiService_Authentication).Ping();
                    Logger.Trace("ALRILIX core is available");

                    lock (_locker) {
                        _isOffline = false;
                    }

                    coreOnline = true;
                } catch (WelvaliaNoContactableServerException ex) {
                    Logger.Trace("ALRILIX core is not available: {0}", ex.Message);
                    lock (_locker) {
                        _isOffline = true;
                    }
                } catch (WelvaliaServerVersionMismatchException ex) {
                    // A version mismatch counts as offline, and its message is also handed back so
                    // the caller can report the incompatibility.
                    Logger.Trace("ALRILIX core is not available - server version mismatch: {0}", ex.Message);
                    lock (_locker) {
                        _isOffline = true;
                    }
                    coreNotCompatible = true;
                    coreNotCompatibleMessage = ex.Message;
                } catch (WelvaliaCompatibilityMismatchException ex) {
                    Logger.Trace("ALRILIX core is not available - compatibility mismatch: {0}", ex.Message);
                    lock (_locker) {
                        _isOffline = true;
                    }
                    coreNotCompatible = true;
                    coreNotCompatibleMessage = ex.Message;
                } catch (Exception ex) {
                    Logger.Error("ALRILIX connector error: {0}", ex.Message);
                    lock (_locker) {
                        _isOffline = true;
                    }
                }
            });

            t.Start();

            // Local and RDP credential providers have separate default timeouts, and the
            // OnlineCheckTimeout setting is read in place of either.
            TimeSpan waitFor = Helper.GetTimeSpanSetting("OnlineCheckTimeout", cpType == CredentialProviderType.Local ? Constants.WELVALIAConstants.CoreOnlineCheckTimeout_Local : Constants.WELVALIAConstants.CoreOnlineCheckTimeout_RDP, true);
            // Join returns false when the worker is still running after waitFor; the worker is
            // then aborted and the core is cached as offline, so the next unforced call skips the
            // ping.
            if (!t.Join(waitFor)) {
                Logger.Trace("Unable to determine whether ALRILIX core is available in {0}, dropping the attempt and assuming offline", waitFor);

                //abort our thread
                t.Abort();
                lock (_locker) {
                    _isOffline = true;
                }
            }

            notCompatible = coreNotCompatible;
            notCompatibleMessage = coreNotCompatibleMessage;

            return coreOnline;
        }
    }
}
