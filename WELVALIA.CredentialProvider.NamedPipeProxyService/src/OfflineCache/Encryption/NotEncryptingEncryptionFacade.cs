/*
 * A pass-through implementation of IEncryptionFacade. The string methods return their input
 * unchanged, and the preparation methods do nothing, so the _UsingPrepared methods work without
 * any prior preparation. The machine methods only convert between string and UTF-8 bytes. Output
 * from this class cannot be read by EncryptionFacade, and output from EncryptionFacade cannot be
 * read here.
 */
using WELVALIA.Utilities.Realms;
using System.Text;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption
{
    class NotEncryptingEncryptionFacade : IEncryptionFacade
    {
        public void End()
        {
        }

        public string User_EncryptNow(string data, UserKey user, ImpersonationParams impersonationParams)
        {
            return data;
        }

        public string User_DecryptNow(string encryptedStr, UserKey user, ImpersonationParams impersonationParams)
        {
            return encryptedStr;
        }

        public void User_PrepareForLaterEncryption(UserKey user, ImpersonationParams impersonationParams)
        {
        }

        public string User_Encrypt_UsingPrepared(string data, UserKey user)
        {
            return data;
        }

        public string User_Decrypt_UsingPrepared(string encryptedStr, UserKey user)
        {
            return encryptedStr;
        }

        public void User_Unprepare(UserKey user)
        {
        }

        public void User_UnprepareAll()
        {
        }

        public string CurrentUser_EncryptNow(string data)
        {
            return data;
        }

        public string CurrentUser_DecryptNow(string encryptedStr)
        {
            return encryptedStr;
        }

        public byte[] Machine_Encrypt(string data)
        {
            // Using UTF-8 on both sides keeps Machine_Encrypt and Machine_Decrypt exact inverses;
            // a null argument throws ArgumentNullException.
            return Encoding.UTF8.GetBytes(data);
        }

        public string Machine_Decrypt(byte[] encryptedData)
        {
            return new string(Encoding.UTF8.GetChars(encryptedData));
        }
    }
}
