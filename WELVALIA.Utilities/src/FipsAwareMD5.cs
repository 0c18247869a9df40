/*
 * Computes MD5 and HMAC-MD5, choosing the implementation once in the static constructor. It uses
 * the BouncyCastle managed digest when the FIPS policy is enforced, because the .NET MD5 classes
 * throw under that policy, and uses the .NET classes otherwise. The choice stays fixed for the
 * life of the process.
 */
using NLog;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Security.Cryptography;
namespace WELVALIA.Utilities
{
	public static class FipsAwareMD5
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		static FipsAwareMD5()
		{
			// If the registry check throws, fipsEnforced keeps its default of false and the .NET
			// classes are used.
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

		public static byte[] md5(byte[] data) { return (fipsEnforced) ? md5_bc(data) : md5_default(data); }

		public static byte[] hmac_md5(byte[] key, byte[] data) { return (fipsEnforced) ? hmac_md5_bc(key, data) : hmac_md5_default(key, data); }

		// Internal functions

		private static bool fipsEnforced;

		private static byte[] md5_bc(byte[] data)
		{
			var hasher = new MD5Digest();
			hasher.BlockUpdate(data, 0, data.Length);
			var result = new byte[hasher.GetDigestSize()];
			hasher.DoFinal(result, 0);
			return result;
		}

		private static byte[] md5_default(byte[] data)
		{
			using (var md5 = new MD5CryptoServiceProvider())
			{
				return md5.ComputeHash(data);
			}
		}

		/// <summary>
		/// Produces the same 16-byte HMAC-MD5 tag as HMACMD5 for the same key and data, so callers
		/// see no difference between the two paths.
		/// </summary>
		private static byte[] hmac_md5_bc(byte[] key, byte[] data)
		{
			var hmac = new HMac(new MD5Digest());
			hmac.Init(new KeyParameter(key));
			hmac.BlockUpdate(data, 0, data.Length);
			var result = new byte[hmac.GetMacSize()];
			hmac.DoFinal(result, 0);
			return result;
		}

		private static byte[] hmac_md5_default(byte[] key, byte[] data)
		{
			using (var hmac = new HMACMD5(key))
			{
				return hmac.ComputeHash(data);
			}
		}
	}
}
