/*
 * Decodes imported token values into shared secrets and numbers. The _Plain variants take values
 * read as strings, and the _Decrypted variants take values that are already bytes. Secret
 * conversions throw on empty input. The numeric conversions return the caller's default on empty
 * input, or when no decoding yields a number.
 */
using System;
using NLog;

namespace WELVALIA.Core.HardTokens.Import
{
	internal class ImportUtils
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static void CheckNotNull(Object obj, string name)
		{
			if(obj == null)
			{
				Logger.Warn("{0} is null", name);
				throw new Exception("Incomplete data: " + name);
			}
		}

		/// <summary>
		/// Tries base64, base32 and hex in turn and keeps every decoding that succeeds. The base64
		/// and base32 attempts catch only FormatException, so any other error from them propagates.
		/// defaultValue_unused is never read.
		/// </summary>
		public static byte[] ConvertSharedSecret_Plain(string nodeValue, byte[] defaultValue_unused)
		{
			if(nodeValue.Length == 0)
			{
				Logger.Error("Shared secret length is 0");
				throw new Exception("Missing shared secret");
			}

			Logger.Trace("Found shared secret node value with length: {0}", nodeValue.Length);

			byte[] base64 = null;
			try
			{
				base64 = Convert.FromBase64String(nodeValue);
				Logger.Trace("Shared secret from base64 has length: {0}", base64.Length);
			}
			catch (FormatException e)
			{
				Logger.Trace(e, "nodeValue is not in base64 format");
			}

			byte[] base32 = null;
			try
			{
				base32 = WELVALIA.Utilities.Base32Encoding.ToBytes(nodeValue);
				Logger.Trace("Shared secret from base32 has length: {0}", base32.Length);
			}
			catch (FormatException e)
			{
				Logger.Trace(e, "nodeValue is not in base32 format");
			}

			byte[] hex = null;
			try
			{
				hex = WELVALIA.Utilities.HexString.HexStringToBytes(nodeValue);
				Logger.Trace("Shared secret from hex has length: {0}", hex.Length);
			}
			catch (Exception e)
			{
				Logger.Trace(e, "nodeValue is not in hex format");
			}

			byte[] sharedSecret = null;

			// A decoding of 20, 32 or 64 bytes wins first, checked as base64, then base32, then
			// hex. Otherwise the first decoding that succeeded in that same order is used.
			if(base64 != null && (base64.Length == 20 || base64.Length == 32 || base64.Length == 64)) {
				sharedSecret = base64;
			} else if(base32 != null && (base32.Length == 20 || base32.Length == 32 || base32.Length == 64)) {
				sharedSecret = base32;
			} else if(hex != null && (hex.Length == 20 || hex.Length == 32 || hex.Length == 64)) {
				sharedSecret = hex;
			} else if(base64 != null) {
				sharedSecret = base64;
			} else if(base32 != null) {
				sharedSecret = base32;
			} else if(hex != null) {
				sharedSecret = hex;
			}

			if(sharedSecret == null) {
				throw new Exception("Unable to decode plain shared secret");
			}

			Logger.Trace("Found shared secret with length: {0}", sharedSecret.Length);
			return sharedSecret;
		}

		/// <summary>
		/// Rejects only an empty array and returns the bytes without any decoding.
		/// </summary>
		public static byte[] ConvertSharedSecret_Decrypted(byte[] value, byte[] defaultValue_unused)
		{
			if(value.Length == 0)
			{
				Logger.Error("Shared secret length is 0");
				throw new Exception("Missing shared secret");
			}

			Logger.Trace("Found shared secret with length: {0}", value.Length);
			return value;
		}

		/**
		 * Value is interpreted as a number, either base64 encoded or as plain text, and returned as a long integer.
		 *
		 * For example "2000" is returned as 2000L.
		 */
		public static long ConvertNumericValue_Plain(string nodeValue, long defaultValue)
		{
			Logger.Trace("Converting decrypted value: {0} (on error, using default value: {1})", nodeValue, defaultValue);
			if(nodeValue.Length == 0) {
				Logger.Trace("Node value length is 0, using default value");
				return defaultValue; // this is to support nde token attributes
			}

			// Base64 is tried first: "MjAwMA==" decodes to the text "2000" and returns 2000. A
			// plain "2000" is itself valid base64, so it reaches the plain-text attempt only when
			// its decoded text is not a number.
			try {
				Logger.Trace("Trying base64");
				var result = Convert.ToInt64(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(nodeValue)));
				Logger.Trace("Value: {0}", result);
				return result;
			} catch (Exception) {
				Logger.Trace("Base64 failed");
			}
			
			try {
				Logger.Trace("Trying plain text");
				var result = Convert.ToInt64(nodeValue);
				Logger.Trace("Value: {0}", result);
				return result;
			} catch (Exception) {
				Logger.Trace("Plain text failed");
			}

			Logger.Trace("All conversions failed, using default value");
			return defaultValue;
		}

		/**
		 * Value is interpreted as UTF-8 text holding a number, either base64 encoded or as plain text, and returned as a long integer.
		 */
		public static long ConvertNumericValue_Decrypted(byte[] value, long defaultValue)
		{
			Logger.Trace("Converting decrypted value: {0} (on error, using default value: {1})", WELVALIA.Utilities.HexString.BytesToHexString(value), defaultValue);
			if(value.Length == 0) {
				Logger.Trace("Node value length is 0, using default value");
				return defaultValue; // this is to support nde token attributes
			}

			// Follows the same order as ConvertNumericValue_Plain on the bytes read as UTF-8. Any
			// failure, including a number outside long range, falls through to the next attempt or
			// to the default.
			try {
				Logger.Trace("Trying base64");
				var result = Convert.ToInt64(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(System.Text.Encoding.UTF8.GetString(value))));
				Logger.Trace("Value: {0}", result);
				return result;
			} catch (Exception) {
				Logger.Trace("Base64 failed");
			}
			
			try {
				Logger.Trace("Trying plain text");
				var result = Convert.ToInt64(System.Text.Encoding.UTF8.GetString(value));
				Logger.Trace("Value: {0}", result);
				return result;
			} catch (Exception) {
				Logger.Trace("Plain text failed");
			}

			Logger.Trace("All conversions failed, using default value");
			return defaultValue;
		}
	}
}
