/*
 * Hashes otp concatenated with salt, encoded as UTF-8, using SHA-256 and returns the hash as
 * Base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities
{
	public class OtpHashMaker
	{
		private readonly SHA256 _sha256 =
			new SHA256CryptoServiceProvider();

		public OtpHashMaker()
		{
		}

		~OtpHashMaker()
		{
			_sha256?.Dispose();
		}

		public string Compute(string otp, string salt)
		{
			var data = Encoding.UTF8.GetBytes(otp + salt);

			byte[] hash = null;
			// Each object shares one hash instance across calls, and the lock serializes
			// ComputeHash because a HashAlgorithm instance is not safe for concurrent use.
			lock (_sha256)
			{
				hash = _sha256.ComputeHash(data);
			}
			return Convert.ToBase64String(hash);
		}
	}
}
