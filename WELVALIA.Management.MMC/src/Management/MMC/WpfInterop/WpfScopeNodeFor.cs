/*
 * Base for scope nodes with one form view: it registers a view description whose control is the
 * WPF host for TControl and whose view is TFormView.
 */
using System.Windows.Controls;
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.WpfInterop
{
    public class WpfScopeNodeFor<TFormView,TControl>:RefreshableScopeNode
        where TFormView : FormView, new()
        where TControl : Control, new()
        {
            public WpfScopeNodeFor(string treeName, bool displayInBrowseTab, string viewName=null):base(displayInBrowseTab)
        {
            // A null or empty viewName falls back to treeName for the view's title;
            // displayInBrowseTab is forwarded as the base's hideExpansionIcon argument.
            if (string.IsNullOrEmpty(viewName))
            {
                viewName = treeName;
            }

            DisplayName = treeName;

            ViewDescriptions.Add(new FormViewDescription
                                     {
                                         DisplayName = viewName,
                // control must be WPF control wrapped in MMC interop wrapper:
                ControlType = typeof(WpfHostFor<TControl>),
                // view must be WPF interop wrapper holding WPF control
                ViewType = typeof(TFormView)
                                         }
                );
        }

    }
}
