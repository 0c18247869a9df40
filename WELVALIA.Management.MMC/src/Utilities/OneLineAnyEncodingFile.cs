/*
 * Returns a file's trimmed first line, or null for a file without lines. A NUL as the second
 * character signals UTF-16 text without a byte order mark, so the file is reread as little-endian
 * UTF-16.
 */
using System.IO;
using System.Text;

namespace WELVALIA.Utilities
{
	public static class OneLineAnyEncodingFile
	{
		public static string GetString(string path)
		{
			var lines = File.ReadAllLines(path);
			if (lines != null && lines.Length > 0 && lines[0].Length > 1 && lines[0][1] == 0) // Unicode or BE unicode is recognized
			{
				lines = File.ReadAllLines(path, Encoding.Unicode);
			}
			if (lines != null && lines.Length > 0)
			{
				return lines[0].Trim();
			}
			else
			{
				return null;
			}
		}
	}
}
