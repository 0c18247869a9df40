/*
 * Checks an MRK passed in the password field against the MRK data stored per realm, user, computer
 * key and component type, and advances that data after an online login. Authenticate picks salt
 * and length by whether the component type has a preloaded MRK, then passes the credential's
 * private secret and the stored counter to MrkValidator. UpdateMrk, under a per-user lock, clears
 * the update flag and increments the counter. After that, Authenticate fails for non-preloaded
 * components until the stored flag is true again. GetMrkLength reports the same 16 or 8 that
 * Authenticate uses.
 */
using System;
using System.Linq;
using WELVALIA.Core.Authentication.Mrk;
using WELVALIA.Core.Locking;
using WELVALIA.Core.MasterRecoveryKey;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Authentication
{
    public class MrkAuthenticator : IMrkAuthenticator
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly IStorageProvider _storageProvider;

        public MrkAuthenticator(IStorageProvider storageProvider)
        {
            if (storageProvider == null) throw new ArgumentNullException("storage");
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Every rejection returns a new result with Authenticated false. A missing MRK credential,
        /// an empty component type or an empty computer key fails before storage is touched.
        /// </summary>
        public AuthResult Authenticate(Credentials credentials, CoreAuthParameters ap)
        {
            if (!credentials.Mrk.HasValue)
            {
                return new AuthResult { Authenticated = false };
            }

            if (String.IsNullOrEmpty(ap.ComponentType))
            {
                return new AuthResult { Authenticated = false };
            }
            if (String.IsNullOrEmpty(ap.ComputerKey))
            {
                return new AuthResult { Authenticated = false };
            }

            var data = _storageProvider.Get().mrkStorage.LoadMrk(ap.Realm.ExtractRealmKey(), ap.Username, ap.ComputerKey, ap.ComponentType);

            string salt;
            int mrkLength;

            // Single throws if the component type key matches no entry or more than one.
            var componentType = ComponentTypesRepository.Get().Single(t => t.Key == ap.ComponentType);
            if (componentType.HasPreLoadedMrk)
            {
                // A preloaded MRK is accepted only while no validity end is recorded (zero ticks).
                // Its salt is the computer key itself and its length is 16.
                if (data.ValidityEnd_Ticks != 0)
                {
                    return new AuthResult { Authenticated = false };
                }

                salt = ap.ComputerKey; // For core component it is known at the time when MRK is received
                mrkLength = 16;
            }
            else
            {
                // Other components need the update flag set and a nonzero validity end still in
                // the future, compared in UTC ticks. Their salt is built from the computer key and
                // the component type.
                if (!data.UpdateAfterOnlineLogin)
                {
                    return new AuthResult { Authenticated = false };
                }
                if (data.ValidityEnd_Ticks == 0)
                {
                    return new AuthResult {Authenticated = false};
                }
                if (DateTime.UtcNow.Ticks >= data.ValidityEnd_Ticks)
                {
                    return new AuthResult { Authenticated = false };
                }

                salt = MrkSalt.CreateSalt(ap.ComputerKey, ap.ComponentType); // For other components it is not known until the user has been authenticated
                mrkLength = 8;
            }

            var mrkGeneratorData = new MrkGeneratorData(credentials.Mrk.Value.PrivateSecret, data.Counter, salt, mrkLength);
            if (MrkValidator.Validate(mrkGeneratorData, ap.Password))
            {
                return new AuthResult { Authenticated = true };
            }

            return new AuthResult { Authenticated = false };
        }

        public void UpdateMrk(CoreAuthParameters ap)
        {
            if (String.IsNullOrEmpty(ap.ComputerKey)) return;
            if (ap.ComponentType == null) return;

            // Load, flag check, increment and save all run under the MRK lock for the user and
            // realm. A WelvaliaMRKException thrown anywhere inside is swallowed, and the method
            // simply returns.
            try
            {
                using (ObjectsLocking.LockMrk(ap.Username, ap.Realm.ExtractRealmKey()))
                {
                    var data = _storageProvider.Get().mrkStorage.LoadMrk(ap.Realm.ExtractRealmKey(), ap.Username, ap.ComputerKey, ap.ComponentType);

                    if (data.UpdateAfterOnlineLogin)
                    {
                        data.UpdateAfterOnlineLogin = false;
                        data.Counter++;

                        _storageProvider.Get().mrkStorage.SaveMrk(ap.Realm.ExtractRealmKey(), ap.Username, ap.ComputerKey, ap.ComponentType, data);
                    }
                }
            }
            catch (WelvaliaMRKException) { }
        }

        public int GetMrkLength(CoreAuthParameters ap)
        {
            var componentType = ComponentTypesRepository.Get().Single(t => t.Key == ap.ComponentType);
            if (componentType.HasPreLoadedMrk)
            {
                return 16;
            }
            return 8;
        }
    }
}
