/*
 * Reads the user rights area of the local security policy through the Windows secedit tool. The
 * area is exported to a temporary file, read as UTF-16 and then deleted. A lookup scans the
 * exported lines for a 'name = value' entry whose name matches the requested list. It returns that
 * entry's comma-separated items under the local policy name, or null when no line matches.
 */
using NLog;
using System.IO;
using System.Linq;
using System.Text;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Utilities.Gpo
{
	internal class GpoGetter_secedit
	{
		private const string Area_UserRights = "USER_RIGHTS";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private const string LocalGroupPolicyName = "Local Group Policy";

		public Gpo.ListResult GetUserRightsAssignmentList_OrNull(string listName)
		{
			string[] lines = GetSeceditDoc(Area_UserRights);

			Logger.Trace("Secedit output: {0} lines", lines.Length);
			foreach (var line in lines)
			{
				int equalsIndex = line.IndexOf('=');
				if (equalsIndex == -1)
					continue;

				string name = line.Substring(0, equalsIndex).Trim();
				// This comparison ignores case, unlike the gpresult lookup. The first matching
				// line wins, and lines without '=' are skipped.
				if (string.Compare(name, listName, System.StringComparison.OrdinalIgnoreCase) != 0)
					continue;

				string value = line.Substring(equalsIndex + 1).Trim();
				Logger.Trace("Found {0}: {1}", name, value);

				// Items are not trimmed, so 'a, b' yields 'a' and ' b'.
				string[] items = value.Split(',');
				return new Gpo.ListResult
				{
					GpoId = "LocalGPO",
					GpoName = LocalGroupPolicyName,
					Items = items.ToList()
				};
			}

			return null;
		}

		private static string[] GetSeceditDoc(string area)
		{
			Logger.Trace("Getting secedit output");

			string filePath = Path.GetTempFileName();
			Logger.Trace("Temp file: {0}", filePath);
			try
			{
				GenerateSeceditOutput(filePath, area);

				return File.ReadAllLines(filePath, Encoding.Unicode);
			}
			finally
			{
				// This runs even when secedit fails or reading throws, so the temporary file is
				// still removed.
				File.Delete(filePath);
			}
		}

		private static void GenerateSeceditOutput(string filePath, string area)
		{
			Logger.Trace("Generating secedit output to file: {0}", filePath);

			string arguments = string.Format(@"/export /areas ""{0}"" /cfg ""{1}""", area, filePath);
			var gpresultResult = ExternalCommandExecution.Run("secedit", arguments);

			Logger.Trace("Secedit exit code: {0}", gpresultResult.ExitCode);
			if (gpresultResult.ExitCode != 0)
			{
				throw new System.Exception("Unable to execute secedit with arguments: " + arguments);  // not user facing
			}
		}
	}
}
