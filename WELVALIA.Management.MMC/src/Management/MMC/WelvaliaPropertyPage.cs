/*
 * Gives property pages the snap-in through their parent sheet and shows errors through that
 * sheet's own dialog.
 */
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC
{
    public abstract class WelvaliaPropertyPage: PropertyPage
    {
        protected ManagementSnapIn SnapIn
        {
            get { return (ManagementSnapIn)ParentSheet.SnapIn; }
        }

        protected void WithErrorHandling(System.Action f)
        {
            SnapIn.WithErrorHandling(f, ParentSheet.ShowDialog);
        }
    }
}
