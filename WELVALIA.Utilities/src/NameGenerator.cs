/*
 * Returns the base name if it is unused; otherwise it returns the first free "base (n)", counting
 * from 2, e.g. with A and A (2) taken, the result is A (3).
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace WELVALIA.Utilities
{
	public class NameGenerator
	{
		public const string Prefix = " (";
		public const string Suffix = ")";

		public static string Generate(string baseName, IEnumerable<string> existingNames)
		{
			var result = baseName;
			var counter = 2U;

			while (existingNames.Contains(result))
			{
				result = baseName + Prefix + counter.ToString(CultureInfo.InvariantCulture) + Suffix;
				counter++;
			}

			return result;
		}
	}
}
