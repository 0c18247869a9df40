/*
 * Reports whether a file exists and reads its version resource as a System.Version. The Version
 * getter tries FileVersion and then ProductVersion, parsing each first with the Version
 * constructor and then with a lenient fallback. It returns the first success or null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NLog;

namespace WELVALIA.Utilities
{
	public class DllFileInfo
	{
		private readonly string _filePath;

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public DllFileInfo(string filePath)
		{
			_filePath = filePath;
		}

		public bool Exists
		{
			get { return File.Exists(_filePath); }
		}

		public Version Version
		{
			get
			{
				// Reading Version for a missing file throws InvalidOperationException instead of
				// returning null.
				if (!Exists)
				{
					throw new InvalidOperationException(string.Format("File '{0}' does not exist.", _filePath));
				}

				var info = FileVersionInfo.GetVersionInfo(_filePath);
				var strVersions = new[] { info.FileVersion, info.ProductVersion };
				if (strVersions.All(String.IsNullOrEmpty))
				{
					Logger.Trace("File '{0}' contains no file nor product version info.", _filePath);
					return null;
				}

				// Select is lazy, so ProductVersion is parsed only when FileVersion yields null; a
				// string that both parsers reject becomes null.
				return
					strVersions.Select(s =>
						{
							//first try standard MS version parser
							Version version = null;
							try
							{
								version = new Version(s);
							}
							catch (Exception e)
							{
								Logger.Trace(e, "Could not parse file '{0}' version string '{1}'.", _filePath, s);
								Logger.Debug("Trying another way to parse version string {0}.", s);
								//Default version parser failed - try ours
								try
								{
									version = OurVersionParse(s);
								}
								catch (Exception ex2)
								{
									Logger.Trace(ex2, "Could not parse file '{0}' version string '{1}' using our parsing method.", _filePath, s);
								}
							}
							return version;
						})
						.FirstOrDefault(v => v != null);
			}
		}

		/// <summary>
		/// Splits on dots and spaces and keeps the longest run of numeric leading fields, so
		/// "6.1.7601.17514 (build)" gives 6.1.7601.17514 and "1.2 beta" gives 1.2. Fewer than two
		/// leading numeric fields, as in "1.x.3", throws.
		/// </summary>
		private Version OurVersionParse(string s)
		{
			string[] parts = s.Split(new char[] { '.', ' ' });

			int major;
			bool hasMajor = int.TryParse(parts[0], out major);

			int minor = 0;
			bool hasMinor = parts.Length > 1 && int.TryParse(parts[1], out minor);

			int build = 0;
			bool hasBuild = parts.Length > 2 && int.TryParse(parts[2], out build);

			int rev = 0;
			bool hasRev = parts.Length > 3 && int.TryParse(parts[3], out rev);

			if (hasMajor && hasMinor && hasBuild && hasRev)
			{
				return new Version(major, minor, build, rev);
			}

			if (hasMajor && hasMinor && hasBuild)
			{
				return new Version(major, minor, build);
			}

			if (hasMajor && hasMinor)
			{
				return new Version(major, minor);
			}
			throw new Exception("Unable to find major and minor components.");
		}
	}
}
