/*
 * Holds the Windows user-rights list names and the local GPO id, along with ListResult, which
 * pairs a GPO's id and name with that list's items.
 */
using NLog;
using System.Collections.Generic;

namespace WELVALIA.Installer.Shared.Utilities.Gpo
{
	internal static class Gpo
	{
		#region From Windows/Security/Advanced Configuration/GPOEdit/Local Policies/User Rights Assignment
		public const string ListName_logonAsService = "SeServiceLogonRight";
		public const string ListName_denyLogonAsService = "SeDenyServiceLogonRight";
		public const string LocalGpoId = "LocalGPO";
		#endregion

		internal class ListResult
		{
			public string GpoId { get; set; }
			public string GpoName { get; set; }
			public List<string> Items { get; set; }
		}
	}
}
