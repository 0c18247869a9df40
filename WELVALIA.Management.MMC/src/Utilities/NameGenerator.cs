/*
 * Returns baseName if it is unused, otherwise the first free "baseName (n)" for n from 2; with "X"
 * and "X (2)" taken, it returns "X (3)". existingNames is enumerated again on every attempt.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WELVALIA.Utilities
{
	public class NameGenerator
	{
		public const string Prefix = " (";
		public const string Suffix = ")";

		public static string Generate(string baseName, IEnumerable<string> existingNames)
		{
			string newName = baseName;
			uint nextId = 2;
			while (existingNames.Contains(newName))
			{
				newName = baseName + Prefix + nextId.ToString(CultureInfo.InvariantCulture) + Suffix;
				++nextId;
			}
			return newName;
		}
	}
}
