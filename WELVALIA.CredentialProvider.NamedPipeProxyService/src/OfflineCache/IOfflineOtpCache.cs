/*
 * Contract for a cache of offline login data. It covers global and machine settings kept
 * separately for each CredentialProviderType, FIDO settings, per-user OTP hashes, Mrk data, FIDO
 * credentials, cached authentication types and known realms. Most per-user members take an
 * ImpersonationParams whose OrNull name marks it as optional. The preparation members mirror those
 * of the encryption facade.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public interface IOfflineOtpCache
    {
        /// <summary>
        /// Each CredentialProviderType has its own global settings, so RDP and Local are read and
        /// written apart.
        /// </summary>
        LocalLoginSettings GetGlobalConfig(CredentialProviderType cpType);
        void SetGlobalConfig(LocalLoginSettings config, CredentialProviderType cpType);
        FidoSettings GetFidoConfig();
        void SetFidoConfig(FidoSettings config);
        ComponentSettings GetMachineConfig(CredentialProviderType cpType);
        void SetMachineConfig(ComponentSettings config, CredentialProviderType cpType);
        LastUsedOfflineOtpHashesWithOffsets GetLastHashes(UserKey user, ImpersonationParams impersonationParamsOrNull);
        bool GetMrkUsed(UserKey user, ImpersonationParams impersonationParamsOrNull);
        FidoCredentialList GetUsedFido(UserKey user, ImpersonationParams impersonationParamsOrNull);
        void SetUsedFido(UserKey user, UsedFido usedFido, ImpersonationParams impersonationParamsOrNull);
        CachedAuthenticationTypes GetAuthenticationTypes(UserKey user, ImpersonationParams impersonationParamsOrNull);
        FidoCredentialList GetFido(UserKey user, ImpersonationParams impersonationParamsOrNull);
        CheckOtpResult CheckOtpOffline(UserKey user, string otp, string salt, ImpersonationParams impersonationParamsOrNull);
        CheckMrkResult CheckMrkOffline(UserKey user, string mrk, ImpersonationParams impersonationParamsOrNull);
        bool IsUserCacheEmpty();
        void UpdateUser(UserKey user, CachedAuthenticationTypes types, ImpersonationParams impersonationParamsOrNull);
        /// <summary>
        /// Updates OTP hashes, Mrk data and FIDO credentials in one call; unlike the other per-user
        /// members, its parameter name does not mark ImpersonationParams as optional.
        /// </summary>
        void UpdateUser(UserKey userKey, OfflineOtpHashes nextHashes, Mrk nextMrkData, FidoCredentialList nextFidoForCache, ImpersonationParams impersonationParams);
        void ClearOtpsIfNotNeeded();
        bool OtpsNeeded();
        RemainingOtpResult GetRemainingOtpCount(UserKey user, ImpersonationParams impersonationParamsOrNull);
        /// <summary>
        /// The bool? return allows a third result besides true and false.
        /// </summary>
        bool? CheckOtpFailuresLimit(UserKey user, ImpersonationParams impersonationParamsOrNull);
        /// <summary>
        /// Must precede any use that depends on prepared encryption for this user;
        /// UnprepareEncryption and UnprepareAllEncryptions undo it.
        /// </summary>
        void PrepareForLaterEncryption(UserKey user, ImpersonationParams impersonationParams);
        void UnprepareEncryption(UserKey user);
        void UnprepareAllEncryptions();
        /// <summary>
        /// The OrNull suffix marks null as a possible result; realms are looked up by name together
        /// with the domain flag.
        /// </summary>
        UserRealm_WithAutoRegParams GetKnownRealm_OrNull(string domainOrComputerName, bool isDomainUser);
        void SetKnownRealm(string domainOrComputerName, bool isDomainUser, UserRealm_WithAutoRegParams realm);
    }
}
