/*
 * Computes MD5 and HMAC-MD5 with either BouncyCastle or the .NET classes, choosing once per
 * process in the static constructor from the FIPS policy. When FIPS is enforced, the BouncyCastle
 * digests are used; otherwise the .NET providers are. Both paths yield the same standard MD5
 * results, so callers see no difference in output.
 */
using System;
using System.Security.Cryptography;

using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

using NLog;

namespace WELVALIA.Utilities
{
	public static class FipsAwareMD5
	{
		private static bool fipsEnforced = false;
		private static readonly Logger Logger;

		static FipsAwareMD5()
		{
			Logger = LogManager.GetCurrentClassLogger();
			// If the registry check throws, fipsEnforced stays false and the .NET path is used.
			try
			{
				fipsEnforced = FIPSHelper.FIPSEnforced();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex, "Unable to determine if FIPS is enforced.");
			}

			if (fipsEnforced)
			{
				Logger.Debug("FIPS is enforced - BC MD5 algorithms will be used");
			}
			else
			{
				Logger.Debug("FIPS is not enforced - .NET MD5 algorithms will be used");
			}
		}

		/// <summary>
		/// Calculates MD5 value
		/// </summary>
		/// <param name="data">Data to calculate on</param>
		/// <returns>Calculated MD5 hash</returns>
		public static byte[] md5(byte[] data)
		{
			if (fipsEnforced)
			{
				return md5_bc(data);
			}
			return md5_default(data);
		}

		/// <summary>
		/// Calculates HMAC MD5 value
		/// </summary>
		/// <param name="key">Key to use</param>
		/// <param name="data">Data to calculate on</param>
		/// <returns>Calculated HMAC MD5 hash</returns>
		public static byte[] hmac_md5(byte[] key, byte[] data)
		{
			if (fipsEnforced)
			{
				return hmac_md5_bc(key, data);
			}
			return hmac_md5_default(key, data);
		}


		#region BouncyCastle

		private static byte[] md5_bc(byte[] data)
		{
			// A fresh digest is created per call, so no state is shared between calls; the output
			// array is sized from the digest, which is 16 bytes for MD5.
			var md5 = new MD5Digest();
			md5.BlockUpdate(data, 0, data.Length);
			var result = new byte[md5.GetDigestSize()];
			md5.DoFinal(result, 0);
			return result;
		}

		private static byte[] hmac_md5_bc(byte[] key, byte[] data)
		{
			var mac = new HMac(new MD5Digest());
			mac.Init(new KeyParameter(key));
			mac.BlockUpdate(data, 0, data.Length);
			var result = new byte[mac.GetMacSize()];
			mac.DoFinal(result, 0);
			return result;
		}

		#endregion

		#region Default Crypto

		private static byte[] md5_default(byte[] data)
		{
			// Each call creates and disposes its own provider instance.
			using (var md5 = new MD5CryptoServiceProvider())
			{
				return md5.ComputeHash(data);
			}
		}

		private static byte[] hmac_md5_default(byte[] key, byte[] data)
		{
			using (var mac = new HMACMD5(key))
			{
				return mac.ComputeHash(data);
			}
		}

		#endregion
	}
}
