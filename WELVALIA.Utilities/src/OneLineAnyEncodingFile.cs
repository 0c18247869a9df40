using System;
using System.IO;
using System.Text;

namespace WELVALIA.Utilities
{
	public static class OneLineAnyEncodingFile
	{
		public static string GetString(string path)
		{
			string[] lines = File.ReadAllLines(path);
			// A NUL as the second character suggests UTF-16LE text read as single bytes, so the
			// file is read again as Unicode.
			if (lines != null && lines.Length > 0 && lines[0].Length > 1 && lines[0][1] == 0)
			{
				// second character of the first line is null -> probably Unicode string
				lines = File.ReadAllLines(path, Encoding.Unicode);
			}
			// Returns only the trimmed first line; null for an empty file.
			if (lines != null && lines.Length >= 1) return lines[0].Trim();
			return null;
		}
	}
}
