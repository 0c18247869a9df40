/*
 * Parses a distinguished name into ordered key/value pairs. The string is first split on commas
 * outside quotes, with quotes and backslashes kept. Each piece is then split on '=' with quotes
 * and backslashes removed, and keys and values are trimmed.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NLog;

namespace WELVALIA.Utilities
{
	public static class DistinguishedNameParser
	{
		public class Part
		{
			public string Key;
			public string Value;
		}

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static List<Part> Parse(string dn)
		{
			Logger.Trace("Parsing DN: {0}", dn);

			var prts = Split(dn, ',', false);
			var result = new List<Part>();
			foreach (var prt in prts)
			{
				var keyAndVal = Split(prt, '=', true);

				// Throws when a piece yields other than two fields: "CN=" gives one because a
				// final empty segment is dropped, and "CN=a=b" gives three.
				if (keyAndVal.Count != 2)
				{
					throw new Exception("Invalid part: " + prt);
				}

				result.Add(new Part
				{
					Key = keyAndVal[0].Trim(),
					Value = keyAndVal[1].Trim()
				});
			}
			return result;
		}

		private static List<string> Split(string str,
			char delimiter, bool unescape)
		{
			Logger.Trace("Splitting: {0}", str);

			var res = new List<string>();

			var inQuotes = false;
			var inEscaped = false;
			var sb = new StringBuilder();
			foreach (var c in str)
			{
				// A backslash makes the next character literal, even a quote or the delimiter, so
				// A\,B stays one segment.
				if (inEscaped)
				{
					inEscaped = false;
					sb.Append(c);
				}
				else if (c == '"')
				{
					inQuotes = !inQuotes;
					if (!unescape)
					{
						sb.Append(c);
					}
				}
				else if (c == '\\')
				{
					inEscaped = true;
					if (!unescape)
					{
						sb.Append(c);
					}
				}
				else if (c == delimiter && !inQuotes)
				{
					res.Add(sb.ToString());
					sb = new StringBuilder();
				}
				else
				{
					sb.Append(c);
				}
			}
			if (inQuotes)
			{
				throw new Exception("Invalid quotes");
			}
			// Unbalanced quotes throw above, and an empty final segment is not added.
			if (sb.Length > 0)
			{
				res.Add(sb.ToString());
			}

			return res;
		}
	}
}
