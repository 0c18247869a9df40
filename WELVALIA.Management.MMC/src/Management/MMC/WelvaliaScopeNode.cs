/*
 * Base for scope nodes: exposes the snap-in as ManagementSnapIn and runs work through its error
 * handling, showing failures in console dialogs.
 */
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC
{
    public abstract class WelvaliaScopeNode: ScopeNode
    {
        protected WelvaliaScopeNode(){}

        protected WelvaliaScopeNode(bool hideExpandIcon) : base(hideExpandIcon) { }

        protected ManagementSnapIn SnapIn
        {
            get { return (ManagementSnapIn)base.SnapIn; }
        }

        protected void WithErrorHandling(System.Action f)
        {
            SnapIn.WithErrorHandling(f, SnapIn.Console.ShowDialog);
        }
    }



}
