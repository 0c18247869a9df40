/*
 * Queues users who logged in offline, with their one-time password, SID and realm, and replays
 * them against the server on a background thread once the core server is reachable again. Add
 * records or updates a user's entry under _locker, asks the cache to keep that user's data ready
 * for encryption, and starts the worker thread if none is running. The worker waits for a
 * configured interval or a network-available signal, then a further pause, checks whether the core
 * is online and, if so, drains the queue in order. Terminate blocks new entries, stops the worker
 * and disposes any OTPs still queued.
 */
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using NLog;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.Constants;
using WELVALIA.Utilities.Config;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class OfflineCacheAutoSync
    {
        #region Class-level Fields

        /// <summary>
        /// Guards _offlineLogins, the start and stop of the worker and _terminating; Synchronize
        /// releases it before every server call.
        /// </summary>
        private readonly object _locker = new object();
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read without the lock by the worker loops and declared volatile so those reads see
        /// updates; cleared by Terminate, by Synchronize when the queue is empty, and when the
        /// worker exits.
        /// </summary>
        private volatile bool _active = false;
        /// <summary>
        /// Once Terminate sets it, nothing clears it, so every later Add is ignored.
        /// </summary>
        private volatile bool _terminating = false;
        /// <summary>
        /// Auto-reset: each Set, from the network callback or from Terminate, releases one wait; a
        /// Set with no waiter stays signaled for the next WaitOne.
        /// </summary>
        private AutoResetEvent _waitEvent;
        // sleepEvent is used to wait 10s after we are notified that the network is available
        // to be sure that the network is really available and e.g. the DNS server is reachable
        private ManualResetEvent _sleepEvent;
        /// <summary>
        /// Pending users in arrival order; Add keeps at most one entry per user, and Synchronize
        /// always processes and then removes index 0.
        /// </summary>
        private List<UserOtpInfo> _offlineLogins = new List<UserOtpInfo>();
        private OfflineOtpCache _cache;
        /// <summary>
        /// Called with null for the initial settings fetch and with each queued user's SID for that
        /// user's calls.
        /// </summary>
        private Func<string, TFA.AlrilixAuthenticator_Online> authenticatorCreatorUsingSid;
        private Thread _autoSync;
        /// <summary>
        /// True only until the first GetSyncInterval call of each new worker thread, so that
        /// thread's first wait uses the first-interval setting.
        /// </summary>
        private bool _firstInterval;
        private TimeSpan offlineAutoSyncFirstInterval;
        private TimeSpan offlineAutoSyncInterval;

        /// <summary>
        /// Turns false as soon as the queue is drained or Terminate runs, possibly slightly before
        /// the worker thread has actually exited.
        /// </summary>
        public bool Running { get { return _active; } }

        #endregion

        // currently stored otp
        private class UserOtpInfo
        {
            /// <summary>
            /// OTP and SID may be null; the user's authentication types are then still refreshed,
            /// but Authenticate is skipped.
            /// </summary>
            internal UserKey user { get; set; }
            internal string SID { get; set; }
            internal SecureString OTP { get; set; }
            internal UserRealm_WithAutoRegParams realm { get; set; }
        }

        /// <summary>
        /// Both sync intervals are read once here, so changing those settings afterwards does not
        /// affect this instance.
        /// </summary>
        public OfflineCacheAutoSync(OfflineOtpCache cache, Func<string, TFA.AlrilixAuthenticator_Online> authenticatorCreatorUsingSid)
        {
            Logger.Trace("OfflineCacheAutoSync initialized");
            _cache = cache;
            this.authenticatorCreatorUsingSid = authenticatorCreatorUsingSid;
            
            offlineAutoSyncFirstInterval = Helper.GetTimeSpanSetting("OfflineAutoSyncFirstInterval", WELVALIAConstants.OfflineAutoSyncFirstInterval, false);
            offlineAutoSyncInterval = Helper.GetTimeSpanSetting("OfflineAutoSyncInterval", WELVALIAConstants.OfflineAutoSyncInterval, false);
        }

        /// <summary>
        /// The OTP is copied into a SecureString before the lock is taken; a null otp leaves it
        /// null. For an existing user a null sid or otp keeps the earlier value, while realm is
        /// always overwritten, even with null.
        /// </summary>
        public virtual void Add(UserKey user, string otp, string sid, ImpersonationParams impersonationParams, UserRealm_WithAutoRegParams realm)
        {
            Logger.Debug("Registering offline session for the user {0}", user);

            SecureString pw = null;
            if (otp != null)
            {
                pw = new SecureString();
                foreach (char c in otp)
                {
                    pw.AppendChar(c);
                }
            }

            lock (_locker)
            {
                if (_terminating)
                {
                    Logger.Trace("Cannot register a new offline session because CP proxy is going to terminate");
                    return;
                }
                UserOtpInfo found = null;
                // The scan has no break; because Add updates instead of inserting when a user
                // equal under == is already queued, at most one match exists.
                for (int i = 0; i < _offlineLogins.Count; i++)
                {
                    if (_offlineLogins[i].user == user)
                    {
                        found = _offlineLogins[i];
                    }
                }

                if (found == null)
                {
                    Logger.Trace("Adding a new item");
                    _offlineLogins.Add(
                        new UserOtpInfo { user = user, OTP = pw, SID = sid, realm = realm });
                }
                else
                {
                    Logger.Trace("Updating an existing item");
                    if (sid != null)
                    {
                        found.SID = sid;
                    }
                    if (pw != null)
                    {
                        found.OTP = pw;
                    }
                    found.realm = realm;
                }

                // Called on every Add, new or updated; it is paired with UnprepareEncryption after
                // the user is synced and UnprepareAllEncryptions when the queue empties.
                _cache.PrepareForLaterEncryption(user, impersonationParams);

                // Only one worker exists at a time: a new thread, fresh events and a reset
                // first-interval flag are created only when none is active; otherwise the new
                // entry is picked up by the running worker.
                if (!_active)
                {
                    _active = true;
                    _firstInterval = true;
                    _autoSync = new Thread(AutoSync);
                    _waitEvent = new AutoResetEvent(false);
                    _sleepEvent = new ManualResetEvent(false);
                    Logger.Trace("A new AutoSync thread was created");
                    _autoSync.Start();
                }
            }
        }

        /// <summary>
        /// Order matters: _terminating is set first so no Add can start a new thread, then _active
        /// is cleared and both events are set so the worker's waits end at once. If the worker is
        /// still running after 5 seconds it is interrupted, which appears as
        /// ThreadInterruptedException in a blocking call and is caught in AutoSync; after 10 more
        /// seconds it is aborted.
        /// </summary>
        public void Terminate()
        {
            Logger.Trace("Synchronization is terminating");
            lock (_locker)
            {
                _terminating = true;
            }
            // When no worker was ever started, no Add got as far as queuing a user, so there are
            // no events or OTPs to clean up.
            if (_autoSync != null)
            {
                lock (_locker)
                {
                    _active = false;
                    _waitEvent.Set(); // notify
                    _sleepEvent.Set();
                }
                
                if (!_autoSync.Join(TimeSpan.FromSeconds(5)))
                {
                    _autoSync.Interrupt();
                }

                if (!_autoSync.Join(TimeSpan.FromSeconds(10)))
                {
                    _autoSync.Abort(); 
                }

                // unused OTPs are unloaded here
                foreach (var item in _offlineLogins)
                {
                    // Entries still here were never synced; their OTPs are disposed, but the list
                    // itself is not cleared.
                    if (item.OTP != null)
                    {
                        item.OTP.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed only while the worker runs; a network becoming available ends the worker's
        /// interval wait early, while a loss of network is only logged.
        /// </summary>
        private void NetworkChangedCallback(object sender, NetworkAvailabilityEventArgs arg)
        {
            Logger.Trace("Network state changed to: {0}", arg.IsAvailable ? "ENABLED" : "DISABLED");
            if (arg.IsAvailable)
            {
                // ALRILIX core server is available - we should try sending information to him
                // we have to wait a while until the movement of user station
                //  to some other network is finished
                _waitEvent.Set();
            }
        }

        /// <summary>
        /// Drains the queue one user at a time: it refreshes the user's authentication types, and
        /// if the cache still needs OTPs and both OTP and SID are known, it authenticates with the
        /// stored OTP; the entry is then removed whatever the result. An exception from a server
        /// call leaves the current entry at the head of the queue and ends the worker through
        /// AutoSync's catch, so the next Add starts a worker that begins with it.
        /// </summary>
        private void Synchronize()
        {
            Logger.Trace("Synchronization for offline login sessions has been started");

            // Before the loop, windows_login settings are fetched through an authenticator created
            // with no SID.
            var authenticator = authenticatorCreatorUsingSid(null);
            authenticator.GetGlobalSettings("windows_login");
            authenticator.GetComponentSettings("windows_login", null);

            while (_active)
            {
                UserOtpInfo item = null;
                // We have to release the lock before doing any calls to the server
                // because the call can hang in timeout for a while and the lock
                // can be locked for a long time.
                lock (_locker)
                {
                    // An empty queue ends the run. _active is cleared inside the lock, so a racing
                    // Add either queues its entry before this check and is processed here, or sees
                    // _active false and starts a new worker.
                    if (_offlineLogins.Count == 0)
                    {
                        _active = false;
                        _cache.UnprepareAllEncryptions();
                        break;
                    }
                    item = _offlineLogins[0];
                }

                string unpackedOtp = null;
                // The OTP is copied out through a BSTR, which is zeroed and freed in the finally
                // block even if the copy fails; exactly Length characters are copied.
                if (item.OTP != null)
                {
                    int length = item.OTP.Length;
                    IntPtr pw = IntPtr.Zero;
                    char[] unmanagedOtp = new char[length];

                    try
                    {
                        pw = Marshal.SecureStringToBSTR(item.OTP);

                        Marshal.Copy(pw, unmanagedOtp, 0, length);
                        unpackedOtp = string.Join("", unmanagedOtp);
                    }
                    finally
                    {
                        if (pw != IntPtr.Zero)
                        {
                            Marshal.ZeroFreeBSTR(pw);
                        }
                    }
                }

                Logger.Trace("Synchronizing user {0}", item.user);

                // Create new authenticator correctly initialized
				var itemAuthenticator = authenticatorCreatorUsingSid(item.SID);

                // This will make auth types online
                itemAuthenticator.StartTwoFactorAuthentication(new UserAndRealm { UserName = item.user.UserName, Realm = RealmUtils.WithAutoRegParams(item.realm) }, null, false, false, "windows_login", false);
                Logger.Trace("User authentication types have been updated");

                // Re-evaluated for each user; when the cache no longer needs OTPs the stored OTP
                // is not sent, but the entry is still removed below.
                bool offline = _cache.OtpsNeeded();
                if (!offline)
                {
                    Logger.Trace("Offline mode disabled in the meanwhile, not proceeding with auto sync");
                }

                bool readyForAuthenticate = unpackedOtp != null && item.SID != null;
                if (!readyForAuthenticate)
                {
                    Logger.Trace("Not calling AuthenticateAndSync because we do not have the needed info: user={0}", item.user);
                }
                if (offline && readyForAuthenticate)
                {
                    Logger.Trace("Calling AuthenticateAndSync interface with params: user={0}, sid={1}", item.user, item.SID);

                    var authresult = itemAuthenticator.Authenticate(new UserAndRealm { UserName = item.user.UserName, Realm = RealmUtils.WithAutoRegParams(item.realm) }, unpackedOtp, "windows_login", false);

                    // A rejected OTP is only logged; the entry is not retried.
                    if (!authresult.Authenticated)
                    {
                        Logger.Trace("Calling AuthenticateAndSync failed with result: {0}", authresult.Authenticated);
                    }
                }

                // Removal happens only after the server calls, so the entry stays at index 0 and
                // can still be updated by Add while it is being processed.
                lock (_locker)
                {
                    if (item.OTP != null)
                    {
                        item.OTP.Dispose();
                    }

                    _offlineLogins.RemoveAt(0);
                    _cache.UnprepareEncryption(item.user);
                }
            }
        }

        /// <summary>
        /// Worker thread body. Each pass waits up to the sync interval, or until a
        /// network-available or Terminate signal, then up to 10 more seconds on _sleepEvent, which
        /// only Terminate sets, and then checks the core. If the core is online it drains the queue
        /// once and exits; otherwise it loops with the regular interval. After the loop or a caught
        /// exception, the network handler is removed and _active is cleared.
        /// </summary>
        private void AutoSync()
        {
            Logger.Trace("Synchronization thread was started");
            try
            {
                NetworkChange.NetworkAvailabilityChanged += NetworkChangedCallback;
                while (_active)
                {
                    var interval = GetSyncInterval();
                    Logger.Trace("Waiting: {0} seconds", interval.TotalSeconds);
                    _waitEvent.WaitOne(interval);
                    Logger.Trace("After waiting");
                    _sleepEvent.WaitOne(TimeSpan.FromSeconds(10));
                    Logger.Trace("After sleep");
                    if (IsAlrilixCoreOnline())
                    {
                        Synchronize();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in AutoSync.");
            }
            NetworkChange.NetworkAvailabilityChanged -= NetworkChangedCallback;
            Logger.Trace("Synchronization thread is finished");
            _active = false;
        }

        /// <summary>
        /// The first call after a worker starts returns the first interval and clears the flag;
        /// every later call returns the regular interval. With, say, 1 and 5 minutes plus the fixed
        /// 10-second pause, the core is first checked about 70 s after the worker starts and then
        /// about every 310 s while it stays offline.
        /// </summary>
        public virtual TimeSpan GetSyncInterval()
        {
            if (_firstInterval)
            {
                _firstInterval = false;
                return offlineAutoSyncFirstInterval;
            }

            return offlineAutoSyncInterval;
        }

        /// <summary>
        /// Checks if the ALRILIX core is online for today.
        /// </summary>
        /// <returns>true if alrilix core is online, false if offline or unknown</returns>
        public virtual bool IsAlrilixCoreOnline()
        {
            bool _;
            string __;

            return AlrilixCoreOnlineChecker.IsAlrilixCoreOnline(true, CredentialProviderType.Local, out _, out __);
        }

    }
}
