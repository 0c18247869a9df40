/*
 * Hashes strings with SHA-512 over the UTF-8 input followed by a 64-byte salt. The salt is read
 * once from core settings under the given key, or generated and saved there when absent, and is
 * then cached for the instance's lifetime.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Core
{
    public class SensitiveDataHasher
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly object _dataHashSaltLock = new object();

        private readonly ISettingsProvider _settingsProvider;
        private byte[] _dataHashSalt;
        private readonly string _dataHashSaltKey;

        public SensitiveDataHasher(ISettingsProvider settingsProvider, string dataHashSaltKey)
        {
            _settingsProvider = settingsProvider;
            _dataHashSaltKey = dataHashSaltKey;
        }

        public string HashData(string orig)
        {
            // Null and empty input are returned as they are, without hashing.
            if (orig == null || orig == "")
                return orig;

            // A SHA-512 digest is 64 bytes, giving an 88-character Base64 string.
            var hashString = Convert.ToBase64String(HashDataAsBytes(orig));
            Logger.Trace("Data hash: {0}", hashString);

            return hashString;
        }

        public byte[] HashDataAsBytes(string orig)
        {
            var inputData = Encoding.UTF8.GetBytes(orig);
            var salt = DataHashSalt;

            byte[] ret;
            using (SHA512 provider = new SHA512CryptoServiceProvider())
            {
                // Input is fed before the salt; changing this order changes every hash, so values
                // hashed earlier would no longer match.
                provider.TransformBlock(inputData, 0, inputData.Length, null, 0);
                provider.TransformFinalBlock(salt, 0, salt.Length);
                ret = provider.Hash;
            }

            return ret;
        }

        private byte[] DataHashSalt
        {
            get
            {
                // The lock keeps concurrent first calls from each generating and storing a
                // different salt.
                lock(_dataHashSaltLock)
                {
                    if (_dataHashSalt == null)
                    {
                        var dataHashSaltStr = _settingsProvider.GetCoreSetting(StringEnums.GetStringValue(SettingsScope.Core), _dataHashSaltKey);
                        // The setting holds the salt as Base64.
                        if (dataHashSaltStr != null)
                            _dataHashSalt = Convert.FromBase64String(dataHashSaltStr);
                    }

                    if (_dataHashSalt == null)
                    {
                        // A new salt is created only when no setting exists, and it is saved so
                        // later instances with the same key reuse it.
                        _dataHashSalt = new byte[64];
                        using(RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
                        {
                            rngCsp.GetBytes(_dataHashSalt);
                        }
                        _settingsProvider.SetCoreSetting(StringEnums.GetStringValue(SettingsScope.Core), _dataHashSaltKey, Convert.ToBase64String(_dataHashSalt));
                    }

                    return _dataHashSalt;
                }
            }
        }
    }
}
