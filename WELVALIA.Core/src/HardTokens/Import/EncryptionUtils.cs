/*
 * Converts key strings, algorithm names and encrypted values into the byte arrays and ciphers used
 * during hard token import. ParseEncryptionAlgorithm splits a name such as "PBE-AES256-CBC" into
 * its parts, and its Algorithm and Mode feed Decrypt, which builds an AES instance through
 * CreateAlgorithm, GetKeySize and StringToCipherMode. KeyStringToBytes decodes a textual key, and
 * Hash computes an HMAC with a digest that BouncyCastle looks up by name. Unknown names and
 * undecodable keys are reported by throwing a plain Exception.
 */
using System;
using System.IO;
using System.Linq;
using NLog;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace WELVALIA.Core.HardTokens.Import
{
	internal static class EncryptionUtils
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Result of ParseEncryptionAlgorithm; Mode is set only when the name has a segment after
		/// the algorithm.
		/// </summary>
		public class EncryptionAlgorithmParams
		{
			public bool Pbe;
			public string Algorithm;
			public System.Security.Cryptography.CipherMode Mode;

		}

		/// <summary>
		/// Decodes the string both as hex and as base64 and keeps each result that succeeds,
		/// throwing only when neither works; preferredLength decides between them when both
		/// succeed.
		/// </summary>
		public static byte[] KeyStringToBytes(string keyString, int preferredLength)
		{
			Logger.Trace("Converting key string to bytes");
			byte[] hex = null;

			try {
				hex = WELVALIA.Utilities.HexString.HexStringToBytes(keyString);
				Logger.Trace("Could be interpreted as hex string");
			} catch (Exception) {
				Logger.Trace("Could not be interpreted as hex string");
			}

			byte[] base64 = null;

			try {
				base64 = Convert.FromBase64String(keyString);
				Logger.Trace("Could be interpreted as base64 string");
			} catch (Exception) {
				Logger.Trace("Could not be interpreted as base64 string");
			}

			if(hex == null && base64 == null) {
				Logger.Error("No interpretation found for key string");
				throw new Exception("Invalid key string");
			}

			// Preference order is hex of the preferred length, then base64 of the preferred
			// length, then any hex, then any base64, so base64 is returned only when hex fails or
			// misses a length that base64 hits.
			if(hex != null && hex.Length == preferredLength) {
				Logger.Trace("Interpreted as hex string");
				return hex;
			} else if(base64 != null && base64.Length == preferredLength) {
				Logger.Trace("Interpreted as base64 string");
				return base64;
			} else if(hex != null) {
				Logger.Trace("Interpreted as hex string (2)");
				return hex;
			} else if(base64 != null) {
				Logger.Trace("Interpreted as base64 string (2)");
				return base64;
			} else {
				Logger.Error("Could not convert string to key");
				throw new Exception("Could not convert string to key");
			}
		}

		/// <summary>
		/// Splits on '-': "PBE-AES256-CBC" gives Pbe true, Algorithm "AES256" and Mode CBC, while
		/// "AES128" leaves Mode at its default. Segments after the mode are ignored, and a name
		/// that is only "PBE" fails at parts[0] with an index error.
		/// </summary>
		public static EncryptionAlgorithmParams ParseEncryptionAlgorithm(string encryptionAlgorithmFull)
		{
			Logger.Trace("Parsing encryption algorithm: {0}", encryptionAlgorithmFull);
			string[] parts = encryptionAlgorithmFull.Split(new char[] { '-' });
			Logger.Trace("Parts: {0}", parts.Length);

			EncryptionAlgorithmParams result = new EncryptionAlgorithmParams();

			if(parts[0] == "PBE") {
				Logger.Trace("Is PBE");
				result.Pbe = true;
				parts = parts.Skip(1).ToArray();
			}

			result.Algorithm = parts[0];
			Logger.Trace("Algorithm: {0}", result.Algorithm);
			parts = parts.Skip(1).ToArray();

			if (parts.Length > 0)
			{
				result.Mode = StringToCipherMode(parts[0]);
				Logger.Trace("Mode: {0}", result.Mode);
				parts = parts.Skip(1).ToArray();
			}

			return result;
		}

		/// <summary>
		/// Accepts only "HMAC-&lt;digest&gt;" names; the rest, e.g. "SHA256", is resolved by
		/// DigestUtilities, and the result has the digest's size, 32 bytes for SHA-256.
		/// </summary>
		public static byte[] Hash(byte[] bytes, byte[] key, string digestAlgorithm)
		{
			Logger.Trace("Calculating hash using algorithm: {0}", digestAlgorithm);
			const string hmacPrefix = "HMAC-";
			if(!digestAlgorithm.StartsWith(hmacPrefix)) {
				Logger.Error("Invalid digest algorithm (HMAC expected)");
				throw new Exception("Invalid digest algorithm (HMAC expected): " + digestAlgorithm);
			}

			HMac hmac = new HMac(DigestUtilities.GetDigest(digestAlgorithm.Substring(hmacPrefix.Length)));
			hmac.Init(new KeyParameter(key));
			byte[] result = new byte[hmac.GetMacSize()];
			hmac.BlockUpdate(bytes, 0, bytes.Length);
			hmac.DoFinal(result, 0);
			return result;
		}

		/// <summary>
		/// When iv is null, a zero IV of one block (16 bytes for AES) is used and the first output
		/// block is dropped.
		/// </summary>
		public static byte[] Decrypt(byte[] value, string algorithm, System.Security.Cryptography.CipherMode mode, KeyParameter key, byte[] iv)
		{
			Logger.Trace("Decrypting (algorithm={0}, mode={1})", algorithm, mode);
			using(MemoryStream ms = new MemoryStream())
			using(var alg = CreateAlgorithm(algorithm, mode))
			{
				int blockSizeInBytes = alg.BlockSize / 8;
				byte[] initialVectorBytes;
				if (iv != null)
				{
					initialVectorBytes = iv;
				}
				else
				{
					initialVectorBytes = new byte[blockSizeInBytes];
				}

				// Disposing the CryptoStream writes the final block, so the output is read only
				// after this using ends; ToArray still works on the closed MemoryStream.
				using (var cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateDecryptor(key.GetKey(), initialVectorBytes), System.Security.Cryptography.CryptoStreamMode.Write))
				{
					cs.Write(value, 0, value.Length);
				}

				var bytes = ms.ToArray();

				// In CBC mode, decrypting IV-plus-ciphertext under a zero IV spoils only the first
				// block, because each later block is XORed with the real preceding ciphertext
				// block.
				if (iv == null)
				{
					Logger.Trace("IV was part of the value, skipping first bytes");
					bytes = bytes.Skip(initialVectorBytes.Length).ToArray();
				}

				return bytes;
			}
		}

		public static int GetKeySize(string name)
		{
			Logger.Trace("Getting key size for: {0}", name);
			if(name == "AES128") {
				return 128;
			} else if(name == "AES192") {
				return 192;
			} else if(name == "AES256") {
				return 256;
			} else {
				throw new Exception("Unknown algorithm: " + name);
			}
		}

		/// <summary>
		/// Only the three AES names are accepted; key and IV are supplied later through
		/// CreateDecryptor.
		/// </summary>
		private static System.Security.Cryptography.SymmetricAlgorithm CreateAlgorithm(string name, System.Security.Cryptography.CipherMode mode)
		{
			Logger.Trace("Creating algorithm: {0}, {1}", name, mode);
			if(name == "AES128" || name == "AES192" || name == "AES256") {
				return new System.Security.Cryptography.AesManaged {
					Mode = mode,
					KeySize = GetKeySize(name),
				};
			} else {
				throw new Exception("Unknown algorithm: " + name);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "cbc" throws.
		/// </summary>
		private static System.Security.Cryptography.CipherMode StringToCipherMode(string str)
		{
			Logger.Trace("Getting cipher mode: {0}", str);
			if(str == "CBC") {
				return System.Security.Cryptography.CipherMode.CBC;
			} else if(str == "ECB") {
				return System.Security.Cryptography.CipherMode.ECB;
			} else if(str == "OFB") {
				return System.Security.Cryptography.CipherMode.OFB;
			} else if(str == "CFB") {
				return System.Security.Cryptography.CipherMode.CFB;
			} else if(str == "CTS") {
				return System.Security.Cryptography.CipherMode.CTS;
			} else {
				throw new Exception("Invalid cipher mode: " + str);
			}
		}
	}
}
