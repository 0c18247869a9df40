/*
 * Name checks that return a message fragment, or null when the name is acceptable, plus a test for
 * leading or trailing whitespace.
 */
using System;
using WELVALIA.Constants;

namespace WELVALIA.Utilities
{
	public class InputValidations
	{
		public static string CheckValidName(string name)
		{
			if (name.Length > 128)
			{
				return string.Format("is longer than {0} characters",
					128);
			}
			foreach (var c in name)
			{
				// Only the first forbidden character found is reported.
				if (WELVALIAConstants.ForbidenNameCharacters.IndexOf(c) != -1)
				{
					return string.Format("contains invalid character: {0}", c);
				}
			}
			return null;
		}

		public static bool HasStartEndWhitespace(string value)
		{
			var trimmed = value.Trim();
			return trimmed != value;
		}
	}
}
