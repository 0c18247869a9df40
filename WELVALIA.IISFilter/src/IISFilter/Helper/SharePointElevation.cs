/*
 * Runs a delegate under SharePoint's elevated-privilege security context.
 */
using System;
using Microsoft.SharePoint;

namespace WELVALIA.IISFilter.Helper
{
	internal class SharePointElevation
	{
		public void RunElevated(Action action)
		{
			SPSecurity.RunWithElevatedPrivileges(action.Invoke);
		}
	}
}
