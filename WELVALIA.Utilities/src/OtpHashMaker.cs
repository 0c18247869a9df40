/*
 * Returns the Base64 SHA-256 hash of the UTF-8 OTP followed by its salt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities
{
	public class OtpHashMaker
	{
		private SHA256 _sha256 = new SHA256CryptoServiceProvider();
		public string Compute(string otp, string salt)
		{
			byte[] data = Encoding.UTF8.GetBytes(otp + salt);
			byte[] hash = null;
			// The lock serializes use of the shared hash object, which is not safe for concurrent
			// calls.
			lock (_sha256)
			{
				hash = _sha256.ComputeHash(data);
			}
			return Convert.ToBase64String(hash);
		}

		~OtpHashMaker()
		{
			if (_sha256 != null) _sha256.Dispose();
		}
	}
}
