/*
 * Contracts for offline authentication material held for one realm user. Generators produce a
 * batch of OTPs or FIDO data, synchronizers reconcile what a client reports as used, and a hasher
 * turns an OTP and a salt into a hash string. The OTP generator and the plain synchronizer take
 * the same salt and OTP count parameters.
 */
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.Offline.OfflineCacheState;

namespace WELVALIA.Core.Offline
{
    public interface IOfflineOtpsGenerator
    {
        OfflineOtpsGeneratorResult GenerateAll(RealmKey realm, string username, string hashSalt, int offlineOtpsCount);
    }

    public interface IOfflineFidoGenerator
    {
        OfflineFido GenerateAll(RealmKey realm, string username, string origin);
    }

    public interface IOfflineOtpsSynchronizer
    {
        void TrySynchronizeAll(RealmKey realm, string username, LastUsedOfflineOtpHashes lastUsedOfflineOtpHashes, string hashSalt, int offlineOtpsCount);
    }

    public interface IOfflineFidoSynchronizer
    {
        void Synchronize(RealmKey realm, string username, System.Collections.Generic.List<FidoCredential> offlineFido);
    }

    public interface IOfflineOtpsSynchronizerExact
    {
        /// <summary>
        /// This variant takes hashes with offsets and OcsData instead of an OTP count, plus a write
        /// flag. It returns a result, whereas the TrySynchronizeAll above returns nothing.
        /// </summary>
        OfflineOtpSynchronizerResult TrySynchronizeAll(RealmKey realm, string username, LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtpHashes, string hashSalt, OfflineCacheState.OcsData ocsData, bool write);
    }

    public interface IOtpHasher
    {
        string CreateHash(string otp, string salt);
    }
}
