using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WELVALIA.Services.Connector;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Notice that this console will become obsolete, linking to the web console at the page
    /// given by SetPath.
    /// </summary>
    public class AlertWebConsoleControl : UserControl
    {
        private string _path = "";

        public AlertWebConsoleControl()
        {
            var link = new Hyperlink(new Run(WebConsoleHelper.WebConsoleDescription));
            link.Click += (sender, e) => WebConsoleHelper.RedirectToWebConsole(_path);
            Content = new TextBlock(link) { TextWrapping = TextWrapping.Wrap };
        }

        public void SetPath(string path)
        {
            _path = path;
        }
    }
}
