/*
 * Encrypts and decrypts strings with DPAPI through EncryptionUsingDpapi, using a per-user or a
 * per-machine key and always the same static entropy. Per-user work runs in one of two ways. The
 * ...Now methods impersonate the user for a single call. The ..._UsingPrepared methods hand the
 * work to a long-lived thread in DelayedImpersonation, which must first be set up with
 * User_PrepareForLaterEncryption for that same user. End and the Unprepare methods stop those
 * threads.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation;
using WELVALIA.Utilities.NET4.Encryption;
using WELVALIA.Utilities.NET4.UserIdentity;
using WELVALIA.Utilities.Realms;
using System;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption
{
    class EncryptionFacade : IEncryptionFacade
    {
        // Placeholder entropy; supply the deployment's own 32-byte value.
        private static readonly byte[] entropyBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Owns the per-user threads behind the _UsingPrepared methods; it is built with the same
        /// factory that the one-shot methods use.
        /// </summary>
        private readonly DelayedImpersonation delayedImpersonation;

        private readonly Func<ImpersonationCredentials, IImpersonation> impersonationFactory;

        internal EncryptionFacade(Func<ImpersonationCredentials, IImpersonation> impersonationFactory)
        {
            this.impersonationFactory = impersonationFactory;

            this.delayedImpersonation = new DelayedImpersonation(impersonationFactory);
        }

        public void End()
        {
            this.delayedImpersonation.End();
        }

        public string User_EncryptNow(string data, UserKey user, ImpersonationParams impersonationParams)
        {
            // The impersonation is disposed when the using block exits, even if encryption throws,
            // and the PER_USER key inside is the impersonated user's.
            using (this.impersonationFactory(new ImpersonationCredentials(user, impersonationParams)))
            {
                return CurrentUser_EncryptNow(data);
            }
        }

        public string User_DecryptNow(string encryptedStr, UserKey user, ImpersonationParams impersonationParams)
        {
            using (this.impersonationFactory(new ImpersonationCredentials(user, impersonationParams)))
            {
                return CurrentUser_DecryptNow(encryptedStr);
            }
        }

        public void User_PrepareForLaterEncryption(UserKey user, ImpersonationParams impersonationParams)
        {
            // Returns without effect if a live thread already exists for the user or if End has
            // been called.
            this.delayedImpersonation.PrepareForLaterImpersonation(new ImpersonationCredentials(user, impersonationParams));
        }

        public string User_Encrypt_UsingPrepared(string data, UserKey user)
        {
            // Blocks until the user's prepared thread has run the lambda; it throws if nothing is
            // prepared, if the thread is ending, or if encryption failed, since a failure leaves a
            // null result.
            return this.delayedImpersonation.RunImpersonated(user, () => { return CurrentUser_EncryptNow(data); });
        }

        public string User_Decrypt_UsingPrepared(string encryptedStr, UserKey user)
        {
            return this.delayedImpersonation.RunImpersonated(user, () => { return CurrentUser_DecryptNow(encryptedStr); });
        }

        public void User_Unprepare(UserKey user)
        {
            this.delayedImpersonation.Unprepare(user);
        }

        public void User_UnprepareAll()
        {
            this.delayedImpersonation.UnprepareAll();
        }

        public string CurrentUser_EncryptNow(string data)
        {
            byte[] encryptedBytes = EncryptionUsingDpapi.EncryptString(
                EncryptionUsingDpapi.KeyType.PER_USER,
                data,
                entropyBytes);
            // The ciphertext is turned into Base64 text for storage, and CurrentUser_DecryptNow
            // decodes it, so the two methods must stay paired.
            return Convert.ToBase64String(encryptedBytes);
        }

        public string CurrentUser_DecryptNow(string encryptedStr)
        {
            // Input that is not Base64 makes FromBase64String throw FormatException before any
            // decryption is attempted.
            return EncryptionUsingDpapi.DecryptString(Convert.FromBase64String(encryptedStr), entropyBytes);
        }

        public byte[] Machine_Encrypt(string data)
        {
            byte[] encryptedBytes = EncryptionUsingDpapi.EncryptString(
                EncryptionUsingDpapi.KeyType.PER_MACHINE,
                data,
                entropyBytes);
            // Unlike the per-user methods, this returns raw bytes rather than Base64, and
            // Machine_Decrypt expects exactly those bytes.
            return encryptedBytes;
        }

        public string Machine_Decrypt(byte[] encryptedData)
        {
            return EncryptionUsingDpapi.DecryptString(encryptedData, entropyBytes);
        }
    }
}
