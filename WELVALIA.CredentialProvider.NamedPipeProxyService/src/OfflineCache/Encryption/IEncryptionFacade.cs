/*
 * Contract for per-user, current-user and machine-level string encryption, implemented by
 * EncryptionFacade with DPAPI and by NotEncryptingEncryptionFacade as a pass-through. The
 * _UsingPrepared members rely on an earlier User_PrepareForLaterEncryption call for the same user.
 * End and the Unprepare members release what that call set up.
 */
using WELVALIA.Utilities.Realms;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption
{
    interface IEncryptionFacade
    {
        void End();

        string User_EncryptNow(string data, UserKey user, ImpersonationParams impersonationParams);

        string User_DecryptNow(string encryptedStr, UserKey user, ImpersonationParams impersonationParams);

        void User_PrepareForLaterEncryption(UserKey user, ImpersonationParams impersonationParams);

        string User_Encrypt_UsingPrepared(string data, UserKey user);

        string User_Decrypt_UsingPrepared(string encryptedStr, UserKey user);

        void User_Unprepare(UserKey user);

        void User_UnprepareAll();

        string CurrentUser_EncryptNow(string data);

        string CurrentUser_DecryptNow(string encryptedStr);

        byte[] Machine_Encrypt(string data);

        string Machine_Decrypt(byte[] encryptedData);
    }
}
