/*
 * Reads user rights assignments from the resultant set of policy that the Windows gpresult tool
 * reports for the computer. The constructor runs gpresult once and writes XML to a temporary file,
 * which is loaded and then deleted. Each instance therefore works on a snapshot taken at
 * construction. A lookup first collects the GPOs listed under the computer results. It then
 * returns the members of the first user rights assignment whose name matches and whose GPO
 * identifier is among them, or null when none does.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Utilities.Gpo
{
	internal class GpoGetter_gpresult
	{
		private class GpoResult
		{
			public string Id { get; set; }
			public string Name { get; set; }
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly XmlDocument doc;

		public GpoGetter_gpresult()
		{
			doc = GetGpresultDoc();
		}

		public Gpo.ListResult GetUserRightsAssignmentList_OrNull(string listName)
		{
			Logger.Trace("Getting user rights assignment list: {0}", listName);

			var root = doc.DocumentElement;
			var gpos = GetMentionedGpos(root);

			var userRightsAssignments = root.SelectNodes(
				"/" + BuildXpath("Rsop", "ComputerResults", "ExtensionData", "Extension", "UserRightsAssignment")).
				// ReSharper disable once PossibleNullReferenceException
				// ReSharper disable once AssignNullToNotNullAttribute
				Cast<XmlElement>();

			foreach (var userRightAssignment in userRightsAssignments)
			{
				Logger.Trace("User rights assignment node found");

				// Assignments that lack a GPO identifier or a name are skipped rather than failing
				// the lookup.
				XmlNode gpoIdentifierText = userRightAssignment.SelectSingleNode(BuildXpath("GPO", "Identifier") + "/text()");
				// ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
				if (gpoIdentifierText == null)
					continue;
				Logger.Trace("GPO identifier: {0}", gpoIdentifierText.Value);

				XmlNode nameText = userRightAssignment.SelectSingleNode(BuildXpath("Name") + "/text()");
				// ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
				if (nameText == null)
					continue;
				Logger.Trace("Name: {0}", nameText.Value);

				// This is an ordinal, case-sensitive comparison with the requested list name.
				if (nameText.Value != listName)
					continue;

				// An assignment whose GPO is not among the collected GPOs is skipped, because no
				// GPO name could be reported for it.
				GpoResult gpo = gpos.Find(x => x.Id == gpoIdentifierText.Value);
				if (gpo == null)
					continue;
				Logger.Trace("Found GPO: {0}={1}", gpo.Id, gpo.Name);

				var memberNameTexts = userRightAssignment.SelectNodes(BuildXpath("Member", "Name") + "/text()");

				var result = new Gpo.ListResult
				{
					GpoId = gpo.Id,
					GpoName = gpo.Name,
					Items = new List<string>()
				};
				// ReSharper disable once PossibleNullReferenceException
				// ReSharper disable once AssignNullToNotNullAttribute
				foreach (XmlText item in memberNameTexts)
				{
					Logger.Trace("Member: {0}", item.Value);
					result.Items.Add(item.Value);
				}
				// The method returns on the first match, so later assignments from other GPOs are
				// not read. A match with no members gives an empty Items list.
				return result;
			}

			return null;
		}

		private static XmlDocument GetGpresultDoc()
		{
			Logger.Trace("Getting gpresult");

			var doc = XmlUtils.CreateSafeXmlDocument();

			string tempFilePath = Path.GetTempFileName();
			Logger.Trace("Temp file: {0}", tempFilePath);
			try
			{
				GenerateGpresultOutput(tempFilePath);
				// Deletion runs in finally, so the temporary file is removed even when gpresult or
				// the XML load throws. The exception still propagates to the caller.
				doc.Load(tempFilePath);
			}
			finally
			{
				File.Delete(tempFilePath);
			}

			return doc;
		}

		private static void GenerateGpresultOutput(string filePath)
		{
			Logger.Trace("Generating gpresult to file: {0}", filePath);

			// /X writes XML to the quoted path, and /F allows overwriting the file that
			// GetTempFileName has already created.
			string arguments = string.Format(@"/F /X ""{0}""", filePath);
			var gpresultResult = ExternalCommandExecution.Run("gpresult", arguments);

			Logger.Trace("Gpresult exit code: {0}", gpresultResult.ExitCode);
			if (gpresultResult.ExitCode != 0)
			{
				throw new Exception("Unable to execute gpresult with arguments: " + arguments);  // not user facing
			}
		}

		private static List<GpoResult> GetMentionedGpos(XmlNode root)
		{
			Logger.Trace("Getting mentioned GPOs");
			var gpos = new List<GpoResult>();

			// ReSharper disable once PossibleNullReferenceException
			// ReSharper disable once AssignNullToNotNullAttribute
			var gpoNodes = root.SelectNodes("/" + BuildXpath("Rsop", "ComputerResults", "GPO")).Cast<XmlElement>();

			foreach (var gpoNode in gpoNodes)
			{
				Logger.Trace("GPO node found");

				XmlNode nameText = gpoNode.SelectSingleNode(BuildXpath("Name") + "/text()");
				// ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
				if (nameText == null)
					continue;
				Logger.Trace("GPO name: {0}", nameText.Value);

				// The GPO's identifier is read from its Path element. It is compared with the
				// identifier each assignment references.
				XmlNode identifierText = gpoNode.SelectSingleNode(BuildXpath("Path", "Identifier") + "/text()");
				// ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
				if (identifierText == null)
					continue;
				Logger.Trace("GPO identifier: {0}", identifierText.Value);

				// identifier is chosen as Id because without "{" and "}"
				gpos.Add(
					new GpoResult
					{
						Id = identifierText.Value,
						Name = nameText.Value
					});
			}

			return gpos;
		}

		private static string BuildXpath(params string[] localNames)
		{
			var pathParts = localNames.Select(x => string.Format("*[local-name() = '{0}']", x));
			return string.Join("/", pathParts);
		}
	}
}
