/*
 * Computes the authenticator as a keyed hash. The data components are concatenated, UTF-8 encoded
 * and hashed with HMAC-SHA512 under the secret, or with HMAC-SHA1 when FIPSHelper reported
 * enforcement when this instance was constructed. The result is returned as Base64. Because the
 * algorithm is fixed per instance, a hash made under one setting never equals one made under the
 * other.
 */
using WELVALIA.IISFilter.Context;
using WELVALIA.Utilities;
using NLog;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.IISFilter.Session
{
    public class FIPSAwareAuthenticatorHasher : IAuthenticatorHasher
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly byte[] _secret;
        private readonly bool _fipsComplianceEnforced;

        public FIPSAwareAuthenticatorHasher(byte[] secret)
        {
            this._secret = secret;
            this._fipsComplianceEnforced = FIPSHelper.FIPSEnforced();

            if (_fipsComplianceEnforced)
            {
                Logger.Warn("FIPS Compliance is enabled. Falling back to SHA1.");
            }
        }

        public string CreateHash(IRequestContext context, IList<string> data)
        {
            var authenticatorHashString = string.Join("", data.ToArray());

            HashAlgorithm keyedHasher;
            if (!_fipsComplianceEnforced)
            {
                keyedHasher = new HMACSHA512(_secret);
            }
            else
            {
                keyedHasher = new HMACSHA1(_secret);
            }

            var hashed = keyedHasher.ComputeHash((new UTF8Encoding()).GetBytes(authenticatorHashString));
            keyedHasher.Clear();
            return Convert.ToBase64String(hashed);
        }
    }

}
