/*
 * Produces master recovery keys (MRKs) for a user, computer and component type. Both public
 * methods apply realm defaults, return null for an empty computer key and read the stored
 * per-computer MRK data to get its counter. The invalidating variant updates that data under an
 * MRK lock, then audits the request and bumps the "generate_mrk" counter. Both hand the counter to
 * GetMrk, which takes a user lock, creates the user's MRK secret if it is missing, and passes
 * secret, counter, salt and digit count to MrkGenerator.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Core.Authentication.Mrk;
using WELVALIA.Core.MasterRecoveryKey;
using WELVALIA.Core.Mrk;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Realms;
using ReportEventDataSerializable = WELVALIA.Services.Interfaces.DTOs.ReportEventDataSerializable;
using NLog;
using WELVALIA.Core.Locking;
using WELVALIA.Utilities;
using System.Diagnostics;
using WELVALIA.Core.Users;


namespace WELVALIA.Core.Services
{
    using Mrk = WELVALIA.Services.Interfaces.DTOs.Mrk;

    public class MrkManagementService : IMrkManagementService
    {
        private readonly IStorageProvider _storageProvider;
        private readonly ICounters _counters;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        public MrkManagementService(
            IStorageProvider storageProvider,
            ILicensingService licensingService,
            ICounters counters)
        {
            _storageProvider = storageProvider;
            _counters = counters;
        }

        #region IMrkManagementService members

        public Mrk GetMasterRecoveryKey(UserRealm realm, string userName, string computerKey, string componentType)
        {
            // Realm defaults are applied first because every storage lookup and lock below uses
            // the key extracted from this realm.
            realm = RealmUtils.AddRealmDefaults(realm);
            // An empty computer key yields null instead of an error, and this check runs before
            // the component type is checked.
            if (string.IsNullOrEmpty(computerKey))
                return null;

            // This read-only path serves only windows_login. Every other component has to go
            // through the invalidating method.
            if (componentType != "windows_login")
                throw new Exception("Getting of MRK is available only for components capable of working offline");

            var mrkData = _storageProvider.Get().mrkStorage.LoadMrk(realm.ExtractRealmKey(), userName, computerKey, componentType);

            // The stored counter is passed on unchanged, so this method never alters or saves MRK
            // data.
            return GetMrk(realm, userName, computerKey, componentType, mrkData.Counter);
        }


        public Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(UserRealm realm, string userName, string computerKey,
            MrkComponent? mrkComponent, string componentType)
        {
            realm = RealmUtils.AddRealmDefaults(realm);

            if (string.IsNullOrEmpty(computerKey))
                return null;

            // Resolves the component: with neither value it uses windows_login, with only the enum
            // it converts that, with only the string it keeps it, and with both it throws.
            if (!mrkComponent.HasValue && componentType == null)
                componentType = "windows_login";
            else if (mrkComponent.HasValue && componentType == null)
                componentType = DefaultComponentTypesConversions.FromMrkComponent(mrkComponent.Value);
            else if (!mrkComponent.HasValue && componentType != null)
            {
                // ok
            }
            else
                throw new Exception(string.Format("Invalid state: mrkComponent: {0}, componentType: {1}", mrkComponent,
                    componentType));

            int counter;
            // The MRK lock covers load, update and save, so two concurrent requests for the same
            // user and realm cannot both read counter 3 and both save 4.
            using (ObjectsLocking.LockMrk(userName, realm.ExtractRealmKey()))
            {
                var mrkData = _storageProvider.Get().mrkStorage.LoadMrk(realm.ExtractRealmKey(), userName, computerKey, componentType);

                if (componentType == "windows_login")
                    Logger.Info("MasterRecoveryKey for {0}:{1},{2} will be invalid after next online login.", userName, componentType, computerKey);
                else
                {
                    Logger.Info("MasterRecoveryKey for {0}:{1},{2} will be invalid after usage or its validity period.", userName, componentType, computerKey);
                }

                // For other components, each call sets the expiry to now plus MrkValidty and
                // increments the counter, so every request gets a fresh key. For windows_login the
                // counter stays the same, the expiry is set to 0, and the data is saved only the
                // first time it is flagged.
                if (componentType != "windows_login")
                {
                    mrkData.UpdateAfterOnlineLogin = true;
                    mrkData.ValidityEnd_Ticks = DateTime.UtcNow.Ticks + WELVALIAConstants.MrkValidty.Ticks;
                    mrkData.Counter++;

                    _storageProvider.Get().mrkStorage.SaveMrk(realm.ExtractRealmKey(), userName, computerKey, componentType, mrkData);
                }
                else
                {
                    if (!mrkData.UpdateAfterOnlineLogin)
                    {
                        mrkData.UpdateAfterOnlineLogin = true;
                        mrkData.ValidityEnd_Ticks = 0;

                        _storageProvider.Get().mrkStorage.SaveMrk(realm.ExtractRealmKey(), userName, computerKey, componentType, mrkData);
                    }
                }
                // The counter is read inside the lock, so the key matches the value that was just
                // saved even if another request changes it afterwards.
                counter = mrkData.Counter;
            }


            // The MRK lock is released before GetMrk takes the user lock, so the two locks are
            // never held together here.
            var ret = GetMrk(realm, userName, computerKey, componentType, counter);

            var msg = string.Format("computer: {0}, component: {1}", computerKey, componentType);

            // Auditing and the usage counter run only after a key was generated; an exception from
            // GetMrk skips both.
            AuditLog.AuditEvent(AuditEvent.ShowMRK, LogStrings.UserAndRealm(userName, realm),
                EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, msg, 
                new ReportEventDataSerializable().AddUserAndRealm(userName, realm.ExtractRealmKey()));

            _counters.Increment("generate_mrk");
            return ret;
        }

        #endregion

        private Mrk GetMrk(
            UserRealm realm,
            string userName,
            string computerKey,
            string componentType,
            int counter)
        {
            if (string.IsNullOrEmpty(computerKey))
                return null;

            Logger.Trace("Getting MasterRecoveryKey for {0}:{1}, {2}.", userName, computerKey, componentType);
            // The user lock is needed because this block may create and save a new MRK credential
            // on the user record.
            using (ObjectsLocking.LockUser(userName, realm.ExtractRealmKey()))
            {
                var user =
                    _storageProvider.Get().userStorage.GetUser(realm.ExtractRealmKey(), userName)
                        .GetOrElseThrow<WelvaliaUserNotFoundException>();

                // A user without an MRK secret gets one created and saved on the first request,
                // and later requests reuse it.
                if (!user.Credentials.Mrk.HasValue)
                {
                    user.Credentials.Mrk = Option.Create(MrkSecurityCredential.Create());
                    _storageProvider.Get().userStorage.SaveUser(user, false);
                }

                string salt;
                int digits;
                // windows_login salts with the raw computer key and asks for 16 digits. Other
                // components salt with a value built from computer key and component type and get
                // 8 digits.
                if (componentType == "windows_login")
                {
                    salt = computerKey;
                    digits = 16;
                }
                else
                {
                    salt = MrkSalt.CreateSalt(computerKey, componentType);
                    digits = 8;
                }

                var keyString = MrkGenerator.Generate(new MrkGeneratorData(user.Credentials.Mrk.Value.PrivateSecret, counter, salt, digits));

                var ret = new Mrk
                {
                    Key = keyString
                };
                return ret;
            }
        }
    }
}
