/*
 * Records a "local_login_update" event for a given component with the local login options: safe
 * mode, screen lock, UAC, offline mode and the not-possible-credentials flag. Four options are
 * stored as booleans; offline mode is kept as a plain string.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class LocalLoginUpdateEvent : StatsEvent
    {
        private const string SafeModeKey = "safe_mode";
        private const string ScreenLockKey = "screen_lock";
        private const string UacKey = "uac";
        private const string OfflineModeKey = "offline_mode";
        private const string NotPossibleCredKey = "not_possible_credentials";

        public bool SafeMode
        {
            get { return (bool)GetProperty(SafeModeKey); }
            set { AddProperty(SafeModeKey, value); }
        }

        public bool ScreenLock
        {
            get { return (bool)GetProperty(ScreenLockKey); }
            set { AddProperty(ScreenLockKey, value); }
        }

        public bool UAC
        {
            get { return (bool)GetProperty(UacKey); }
            set { AddProperty(UacKey, value); }
        }

        /// <summary>
        /// Offline mode is a free string rather than an enum, so its stored form is whatever the
        /// caller passes to the constructor.
        /// </summary>
        public string OfflineMode
        {
            get { return (string)GetProperty(OfflineModeKey); }
            set { AddProperty(OfflineModeKey, value); }
        }

        public bool NotPossibleCredentials
        {
            get { return (bool)GetProperty(NotPossibleCredKey); }
            set { AddProperty(NotPossibleCredKey, value); }
        }

        /// <summary>
        /// Every option is set here, but all the setters are public, so any value can be changed
        /// after construction.
        /// </summary>
        public LocalLoginUpdateEvent(bool safeMode, bool screenLock, bool uac, string offlineMode, bool notPossibleCred, WelvaliaComponents component) : base("local_login_update", component)
        {
            SafeMode = safeMode;
            ScreenLock = screenLock;
            UAC = uac;
            OfflineMode = offlineMode;
            NotPossibleCredentials = notPossibleCred;
        }

    }


}
