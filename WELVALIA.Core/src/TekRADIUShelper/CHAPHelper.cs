using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace TekRADIUShelper
{
    /// <summary>
    /// MS-CHAPv2 computations (RFC 2759) and its MPPE keys (RFC 3079). The challenge is the 8-byte
    /// ChallengeHash the RADIUS server computes from the peer and authenticator challenges and the user name.
    /// </summary>
    public class CHAPHelper
    {
        private static readonly byte[] Magic1 = Encoding.ASCII.GetBytes("Magic server to client signing constant");
        private static readonly byte[] Magic2 = Encoding.ASCII.GetBytes("Pad to make it do more than one iteration");
        private static readonly byte[] MasterKeyMagic = Encoding.ASCII.GetBytes("This is the MPPE Master Key");
        private static readonly byte[] ReceiveKeyMagic = Encoding.ASCII.GetBytes("On the client side, this is the send key; on the server side, it is the receive key.");
        private static readonly byte[] SendKeyMagic = Encoding.ASCII.GetBytes("On the client side, this is the receive key; on the server side, it is the send key.");

        /// <summary>
        /// MD4 of the first length bytes: NtPasswordHash of the UTF-16LE password, or, given a 16-byte hash, the PasswordHashHash.
        /// </summary>
        public byte[] CalcNTPasswordHash(byte[] data, int length)
        {
            var md4 = new MD4Digest();
            md4.BlockUpdate(data, 0, length);
            var hash = new byte[md4.GetDigestSize()];
            md4.DoFinal(hash, 0);
            return hash;
        }

        /// <summary>
        /// The 24-byte NT-Response: the 8-byte challenge DES-encrypted with three keys cut from the zero-padded 21-byte password hash.
        /// </summary>
        public byte[] CalcNTChallengeResponse(byte[] challenge, byte[] unicodePassword)
        {
            var zHash = new byte[21];
            Array.Copy(CalcNTPasswordHash(unicodePassword, unicodePassword.Length), zHash, 16);
            var response = new byte[24];
            for (int i = 0; i < 3; i++)
            {
                var des = new DesEngine();
                des.Init(true, new KeyParameter(DesKey(zHash, i * 7)));
                des.ProcessBlock(challenge, 0, response, i * 8);
            }
            return response;
        }

        /// <summary>
        /// The authenticator response "S=" followed by 40 upper-case hex digits (GenerateAuthenticatorResponse).
        /// </summary>
        public string GenMSCHAP2Success(byte[] passwordHashHash, byte[] challenge, byte[] ntResponse)
        {
            using (var sha1 = SHA1.Create())
            {
                var digest = sha1.ComputeHash(passwordHashHash.Concat(ntResponse).Concat(Magic1).ToArray());
                digest = sha1.ComputeHash(digest.Concat(challenge.Take(8)).Concat(Magic2).ToArray());
                return "S=" + BitConverter.ToString(digest).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// The 16-byte server send key followed by the 16-byte server receive key, as MS-MPPE-Send-Key and MS-MPPE-Recv-Key carry them.
        /// </summary>
        public byte[] get_ms_chap_v2_keys(byte[] ntResponse, byte[] passwordHashHash)
        {
            using (var sha1 = SHA1.Create())
            {
                var masterKey = sha1.ComputeHash(passwordHashHash.Concat(ntResponse).Concat(MasterKeyMagic).ToArray()).Take(16).ToArray();
                return StartKey(sha1, masterKey, SendKeyMagic).Concat(StartKey(sha1, masterKey, ReceiveKeyMagic)).ToArray();
            }
        }

        public bool BinaryCompare(byte[] a, byte[] b)
        {
            return a != null && b != null && a.SequenceEqual(b);
        }

        private static byte[] StartKey(SHA1 sha1, byte[] masterKey, byte[] magic)
        {
            var shsPad1 = new byte[40];
            var shsPad2 = Enumerable.Repeat((byte)0xf2, 40).ToArray();
            return sha1.ComputeHash(masterKey.Concat(shsPad1).Concat(magic).Concat(shsPad2).ToArray()).Take(16).ToArray();
        }

        /// <summary>
        /// Spreads 7 bytes over 8 DES key bytes (the parity bits are ignored by DES).
        /// </summary>
        private static byte[] DesKey(byte[] source, int offset)
        {
            ulong bits = 0;
            for (int i = 0; i < 7; i++)
                bits = (bits << 8) | source[offset + i];
            var key = new byte[8];
            for (int i = 0; i < 8; i++)
                key[i] = (byte)(((bits >> (49 - 7 * i)) & 0x7f) << 1);
            return key;
        }
    }
}
