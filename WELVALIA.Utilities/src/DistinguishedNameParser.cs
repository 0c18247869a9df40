/*
 * Parses a distinguished name such as CN=a,O=b into ordered key/value pairs. Parse splits at
 * commas outside double quotes while keeping quotes and backslashes. It then splits each piece at
 * '=' with those marks removed, so a quoted value like CN="Doe, J" comes out as Doe, J.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELVALIA.Utilities
{
	public static class DistinguishedNameParser
	{
		public class Part
		{
			public string Key;
			public string Value;
		}

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static List<Part> Parse(string dn)
		{
			Logger.Trace("Parsing DN: {0}", dn);
			var parts = Split(dn, ',', false);
			var result = new List<Part>();
			foreach (var p in parts)
			{
				var keyAndValue = Split(p, '=', true);
				if (keyAndValue.Count != 2) throw new Exception("Invalid part: " + p);
				result.Add(new Part { Key = keyAndValue[0].Trim(), Value = keyAndValue[1].Trim() });
			}
			return result;
		}

		/// <summary>
		/// A backslash makes the next character literal, and an unclosed quote throws. An empty
		/// piece in the middle is kept, which makes Parse throw, but an empty last piece is
		/// dropped.
		/// </summary>
		private static List<string> Split(string str, char delimiter, bool unescape)
		{
			Logger.Trace("Splitting: {0}", str);
			var parts = new List<string>();
			var inQuotes = false;
			var inEscape = false;
			var currentPart = new StringBuilder();
			foreach (var ch in str)
			{
				if (inEscape)
				{
					inEscape = false;
					currentPart.Append(ch);
					continue;
				}
				if (ch == '"')
				{
					inQuotes = !inQuotes;
					if (!unescape) currentPart.Append(ch);
					continue;
				}
				if (ch == '\\')
				{
					inEscape = true;
					if (!unescape) currentPart.Append(ch);
					continue;
				}
				if (ch == delimiter && !inQuotes)
				{
					parts.Add(currentPart.ToString());
					currentPart = new StringBuilder();
					continue;
				}
				currentPart.Append(ch);
			}
			if (inQuotes) throw new Exception("Invalid quotes");
			if (currentPart.Length != 0) parts.Add(currentPart.ToString());	
			return parts;
		}
	}
}
