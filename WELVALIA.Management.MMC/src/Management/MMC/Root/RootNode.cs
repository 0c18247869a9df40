/*
 * Defines the tree's root node with the Refresh verb enabled. Refreshing while the snap-in is in
 * HasError throws an ApplicationException inside WithErrorHandling, so the user sees a generic
 * internal-error dialog before the base refresh runs.
 */
using System;
using System.Security;
using System.Windows.Forms;
using NLog;

namespace WELVALIA.Management.MMC.Root
{
	internal class RootNode : WelvaliaScopeNode
    {
	    public RootNode()
	    {
	        DisplayName = "SOLVEREN Secure Authentication";
	        EnabledStandardVerbs = Microsoft.ManagementConsole.StandardVerbs.Refresh;
        }

        protected override void OnRefresh(Microsoft.ManagementConsole.AsyncStatus status)
        {
            if (SnapIn.State == ManagementSnapIn.States.HasError)
            {
                WithErrorHandling(() =>
                {
                    throw new ApplicationException("There was an error, please see the error dialog");
                });
            }
            base.OnRefresh(status);
        }
    }
}
