/*
 * Declares an internal enumeration of named failure cases, each named after an operation on the
 * cache, configuration, hashes, realms or FIDO data.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    internal enum WarningFails
    {
        /// <summary>
        /// No member has an explicit value, so each takes its position from 0 (CACHE_INITIALIZATION
        /// is 0, GET_KNOWN_REALM is 27), and inserting or reordering members renumbers those after
        /// it.
        /// </summary>
        CACHE_INITIALIZATION,
        GET_MACHINE_CONFIG,
        SET_MACHINE_CONFIG,
        GET_GLOBAL_CONFIG,
        SET_GLOBAL_CONFIG,
        GET_AUTHENTICATION_TYPES,
        SET_AUTHENTICATION_TYPES,
        GET_LAST_HASHES,
        SET_NEXT_HASHES,
        CHECKING_OTP_OFFLINE,
        CHECKING_MRK_OFFLINE,
        CLEAR_USER_DATA,
        CHECKING_IF_SETTINGS_ARE_AVAILABLE,
        GET_REMAINING_OTP_COUNT,
        CHECKING_IF_USER_CACHE_EMPTY,
        CHECKING_OTP_FAILURES_LIMIT,
        GET_MACHINE_CONFIG_FROM_SERVER,
        GET_GLOBAL_CONFIG_FROM_SERVER,
        GET_MRK_FROM_SERVER,
        MISSING_MACHINE_CONFIG,
        MISSING_GLOBAL_CONFIG,
        GET_MRK_USED_OFFLINE,
        SET_KNOWN_REALM,
        GET_FIDO_CREDENTIALS,
        GET_FIDO_CONFIG,
        SET_FIDO_CONFIG,
        GET_FIDO_USED_OFFLINE,
        GET_KNOWN_REALM,
    };
}
