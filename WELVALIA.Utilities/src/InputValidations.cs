/*
 * Checks names and values typed by users.
 */
using System;
using WELVALIA.Constants;

namespace WELVALIA.Utilities
{
	public class InputValidations
	{
		/// <summary>
		/// Returns null for a valid name; otherwise it returns a reason phrase such as "is longer
		/// than 128 characters" or names the first forbidden character found.
		/// </summary>
		public static string CheckValidName(string name)
		{
			const int maxUsernameLength = 128; // should be same on all components
			if (name.Length > maxUsernameLength) return string.Format("is longer than {0} characters", maxUsernameLength);
			foreach (var c in name)
			{
				if (WELVALIAConstants.ForbidenNameCharacters.IndexOf(c) != -1) return string.Format("contains invalid character: {0}", c);
			}
			return null;
		}

		public static bool HasStartEndWhitespace(string value)
		{
			return value.Trim() != value;
		}
	}
}
