/*
 * Reads the version resource of a file on disk. Version tries FileVersion and then ProductVersion,
 * returning the first that parses either with System.Version or with the looser OurVersionParse.
 * It returns null when both strings are empty or neither parses, and it throws when the file is
 * missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
namespace WELVALIA.Utilities
{
	public class DllFileInfo
	{
		private readonly string _filePath;

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public DllFileInfo(string filePath)
		{
			_filePath = filePath;
		}

		public bool Exists { get { return File.Exists(_filePath); } }

		public Version Version
		{
			get
			{
				if (!Exists) throw new InvalidOperationException(string.Format("File '{0}' does not exist.", _filePath));
				var fvi = FileVersionInfo.GetVersionInfo(_filePath);
				var verStrings = new[] { fvi.FileVersion, fvi.ProductVersion };
				if (verStrings.All(string.IsNullOrEmpty))
				{
					Logger.Trace("File '{0}' contains no file nor product version info.", _filePath);
					return null;
				}
				// Select is lazy, so ProductVersion is parsed only when FileVersion yields null.
				return verStrings.Select(s =>
					{
						Version version = null;
						try
						{
							version = new Version(s);
						}
						catch (Exception e)
						{
							Logger.Trace(e, "Could not parse file '{0}' version string '{1}'.", _filePath, s);
							Logger.Debug("Trying another way to parse version string {0}.", s);
							try
							{
								version = OurVersionParse(s);
							}
							catch (Exception e2)
							{
								Logger.Trace(e2, "Could not parse file '{0}' version string '{1}' using our parsing method.", _filePath, s);
							}
						}
						return version;
					}).FirstOrDefault(v => v != null);
			}
		}

		private Version OurVersionParse(string s)
		{
			// try to parse version formatted as "3.2.0.0" followed by other text, or as "3 2 0 0"
			var parts = s.Split(new[] { '.', ' ' });
			int major, minor, build, revision;
			var majorOk = int.TryParse(parts[0], out major);
			var minorOk = int.TryParse(parts[1], out minor);
			var buildOk = int.TryParse(parts[2], out build);
			var revisionOk = int.TryParse(parts[3], out revision);
			if (majorOk && minorOk && buildOk && revisionOk) return new Version(major, minor, build, revision);
			if (majorOk && minorOk && buildOk) return new Version(major, minor, build);
			if (majorOk && minorOk) return new Version(major, minor);
			throw new Exception("Unable to find major and minor components.");
		}
	}

}
