/*
 * A WPF user control whose constructor only loads its markup-defined content.
 */
using System.Windows.Controls;
using System.Windows.Interop;

namespace WELVALIA.Management.MMC.UI.Controls
{
    public partial class OwaControl : UserControl
    {
        public OwaControl()
        {
            this.InitializeComponent();
        }
    }
}
