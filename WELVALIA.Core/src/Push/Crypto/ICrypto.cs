using System;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace WELVALIA.Core.Push.Crypto
{
    public class WELVALIACryptoException : Exception
    {
        public WELVALIACryptoException(string reason) : base(reason)
        {
        }

        public WELVALIACryptoException(string reason, Exception exception) : base(reason, exception)
        {
        }
    }

    public class BCCrypto : ICrypto
    {
        private const string SignatureError = "Error when verifying signature";
        private const string ErrorDecodingPublicKey = "Error when decoding public key";

        /// <summary>
        /// Verifies with SHA-512 ECDSA over the whole signedBytes array. An invalid signature
        /// returns false; a bad key or a library error is thrown as WELVALIACryptoException.
        /// </summary>
        public bool CheckSignature(byte[] encodedPublicKey, byte[] signedBytes, byte[] signature)
        {
            try
            {
                Org.BouncyCastle.Crypto.ISigner signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA-512withECDSA");
                signer.Init(false, DecodePublicKey(encodedPublicKey));
                signer.BlockUpdate(signedBytes, 0, signedBytes.Length);

                return signer.VerifySignature(signature);
            }
            catch (Exception e)
            {
                throw new WELVALIACryptoException(SignatureError, e);
            }
        }

        public ICipherParameters DecodePublicKey(byte[] encodedPublicKey)
        {
            try
            {
                // Expects a DER-encoded public key; anything else is rethrown as
                // WELVALIACryptoException.
                return Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(encodedPublicKey);
            }
            catch (Exception e)
            {
                throw new WELVALIACryptoException(ErrorDecodingPublicKey, e);
            }
        }
    }
}
