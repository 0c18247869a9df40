/*
 * Tracks provisioned users with their internal phone numbers and, on a background thread, removes
 * each such number from any other stored user who still holds it. Add appends to a waiting list
 * guarded by syncObj and starts a worker if none is running. The worker swaps the waiting list for
 * an empty one and checks every stored user against the swapped batch, repeating until nothing is
 * waiting. Both the waiting list and the batch in progress are stored as JSON in the
 * runningOperations settings section, so the constructor can reload and resume work cut short by a
 * shutdown.
 */
using System.Collections.Generic;
using System.Threading;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core
{
    public class DuplicatedInternalPhoneNumbersChecker
    {



        /// <summary>
        /// Keys in the runningOperations section: one holds entries not yet picked up, the other
        /// holds the batch the worker is currently checking.
        /// </summary>
        private const string settingsKey_waiting = "duplicatedInternalPhoneNumbersChecker_waiting";
        private const string settingsKey_processing = "duplicatedInternalPhoneNumbersChecker_processing";


        private readonly IUserStorage _userStorage;
        private readonly WELVALIA.Core.Settings.ISettingsProvider _settingsProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        private Thread currentThread;
        /// <summary>
        /// Each batch swap replaces this list with a new one rather than clearing it. It is
        /// accessed under syncObj, except during construction.
        /// </summary>
        private List<UserAndPhone> provisionedUsers_waiting = new List<UserAndPhone>();


        /// <summary>
        /// True from StartThread until the worker finds an empty list. It is cleared under syncObj,
        /// so Add either sees a live worker that will still take its entry or starts a new one.
        /// </summary>
        private bool running = false;

        private object syncObj = new object();

        public DuplicatedInternalPhoneNumbersChecker(IUserStorage userStorage, WELVALIA.Core.Settings.ISettingsProvider settingsProvider)
        {
            this._userStorage = userStorage;
            this._settingsProvider = settingsProvider;

            // Entries recovered from settings are processed right away instead of waiting for the
            // next Add.
            InitWaitingFromSettings();

            if (provisionedUsers_waiting.Count > 0)
            {
                StartThread();
            }
            
        }


        /// <summary>
        /// Merges an interrupted batch and the waiting list into one waiting list, so 2 in
        /// processing plus 3 waiting gives 5 waiting. It then rewrites both keys so the interrupted
        /// batch is checked again rather than lost. If neither key holds any entries, the stored
        /// values are left unchanged.
        /// </summary>
        private void InitWaitingFromSettings()
        {
            {
                var processingFromSettings = this._settingsProvider.Get("runningOperations", settingsKey_processing);
                if (processingFromSettings != null)
                {
                    var operations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserAndPhone>>(processingFromSettings);
                    if (operations.Count > 0)
                    {
                        this.provisionedUsers_waiting.AddRange(operations);
                        Logger.Debug("There were {0} provisioned users being processed at shutdown. The operation will be resumed.", operations.Count);
                    }
                }
            }
            {
                var waitingFromSettings = this._settingsProvider.Get("runningOperations", settingsKey_waiting);
                if (waitingFromSettings != null)
                {
                    var operations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserAndPhone>>(waitingFromSettings);
                    if (operations.Count > 0)
                    {
                        this.provisionedUsers_waiting.AddRange(operations);
                        Logger.Debug("There were {0} provisioned users waiting for processing processed at shutdown. The operation will be resumed.", operations.Count);
                    }
                }
            }
            if (provisionedUsers_waiting.Count > 0)
            {
                this._settingsProvider.Set("runningOperations", settingsKey_waiting, Newtonsoft.Json.JsonConvert.SerializeObject(provisionedUsers_waiting));
                this._settingsProvider.Set("runningOperations", settingsKey_processing, Newtonsoft.Json.JsonConvert.SerializeObject(new List<UserAndPhone>()));
            }
        }


        public void Add(UserAndPhone userAndPhone)
        {
            lock (syncObj)
            {
                this.provisionedUsers_waiting.Add(userAndPhone);
                this._settingsProvider.Set("runningOperations", settingsKey_waiting, Newtonsoft.Json.JsonConvert.SerializeObject(provisionedUsers_waiting));

                if (!running)
                {
                    if (currentThread != null)
                    {
                        // The previous worker cleared running before returning, so this join only
                        // waits for it to exit before the field is overwritten.
                        currentThread.Join();
                    }

                    StartThread();
                }
            }
        }

        /// <summary>
        /// Blocks until the worker that is current at the time of the call ends; a worker started
        /// by a later Add is not awaited.
        /// </summary>
        public void WaitForEnd()
        {
            Thread t = null;
            lock(syncObj)
            {
                t = currentThread;
            }

            // The join happens outside the lock because the worker needs syncObj to take its next
            // batch or to finish.
            if(t != null)
            {
                t.Join();
            }
        }

        private void StartThread()
        {
            this.running = true;
            currentThread = new Thread(BackgroundWork);
            currentThread.Start();
        }


        /// <summary>
        /// Loops over batches until a swap yields an empty list. After a batch is checked, the
        /// processing key keeps it until the next swap overwrites it, so a shutdown in that gap
        /// repeats the batch on restart.
        /// </summary>
        private void BackgroundWork()
        {
                List<UserAndPhone> usersToProcess;
                do
                {
                    usersToProcess = null;
                    lock (syncObj)
                    {
                        usersToProcess = this.provisionedUsers_waiting;
                        this.provisionedUsers_waiting = new List<UserAndPhone>();
                        this._settingsProvider.Set("runningOperations", settingsKey_waiting, Newtonsoft.Json.JsonConvert.SerializeObject(provisionedUsers_waiting));
                        this._settingsProvider.Set("runningOperations", settingsKey_processing, Newtonsoft.Json.JsonConvert.SerializeObject(usersToProcess));

                        // Clearing running and returning while still holding the lock makes the
                        // empty check and the flag change one step, so no Add can slip in between.
                        if (usersToProcess.Count == 0)
                        {
                            Logger.Trace("All provisioned users processed. There is currently nothing more to do.");
                            this.running = false;
                            return;
                        }
                    }
                    Logger.Trace("Processing batch of {0} provisioned users.", usersToProcess.Count);
                    ProcessAllUsersAndFixDuplicates(usersToProcess);
                }
                while(true);
        }

        /// <summary>
        /// Returns the interruption flag from WithAlrilixUsers. No per-call context is needed, so
        /// object and null are passed.
        /// </summary>
        private bool ProcessAllUsersAndFixDuplicates(List<UserAndPhone> provisionedUsers)
        {
            return _userStorage.WithAlrilixUsers<object>((user, actionContext) =>
            {
                if (!string.IsNullOrEmpty(user.InternalPhoneNumber))
                {
                    // With FindLast, the latest entry wins when the same number was provisioned
                    // more than once in a batch.
                    var existingDuplicatedVaccuum = provisionedUsers.FindLast(x => x.PhoneNumberInternal == user.InternalPhoneNumber);
                    if (existingDuplicatedVaccuum != null)
                    {
                        // The provisioned user keeps the number. Any other user holding it loses
                        // the number and its push credential and is saved.
                        if (existingDuplicatedVaccuum.Username != user.AD.Username)
                        {
                            user.ResetInternalPhoneNumber();
                            user.Credentials.Push = new WELVALIA.Utilities.Collections.None<PushSecurityCredential>();
                            _userStorage.SaveUser(user);
                            Logger.Info("Conflicting internal phone number {0} was removed from user {1}, because user {2} with this number was provisioned.", existingDuplicatedVaccuum.PhoneNumberInternal, user.AD.Username, existingDuplicatedVaccuum.Username);
                            // Only the stored number is reset and the AD attribute is left
                            // unchanged, so a remaining match is only logged.
                            var adPhoneNumber = PhoneNumberParser.Parse(user.AD.PhoneNumber);
                            if (adPhoneNumber == existingDuplicatedVaccuum.PhoneNumberInternal)
                            {
                                Logger.Warn("Internal phone number {0} was removed from user {1}, but this number is still set in AD.", existingDuplicatedVaccuum.PhoneNumberInternal, user.AD.Username);
                            }
                        }
                    }
                }
            },null);
        }



        /// <summary>
        /// Immutable pair kept in the lists and serialized to settings. Json.NET builds it through
        /// this constructor because the properties have no setters.
        /// </summary>
        public class UserAndPhone
        {
            public string Username { get; }
            public string PhoneNumberInternal { get; }
            public UserAndPhone(string username, string phoneNumberInternal)
            {
                this.Username = username;
                this.PhoneNumberInternal = phoneNumberInternal;
            }
        }


    }
}
