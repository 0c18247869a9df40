/*
 * Holds the code-behind of the control shown while the install runs, plus an extension method that
 * fills a FlowDocument from an RTF file.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Interaction logic for InstallExecutingControl.xaml
    /// </summary>
    public partial class InstallExecutingControl : UserControl
    {
        public InstallExecutingControl()
        {
            InitializeComponent();
        }
    }

    internal static class FlowDocumentExtensions
    {
        /// <exception cref="System.IO.IOException">An error occured when openning the file</exception>
        internal static void LoadRtfFile(this FlowDocument document, string filename)
        {
            // A missing file leaves the document unchanged and throws nothing. When the file
            // exists, Load replaces the whole content from ContentStart to ContentEnd with the
            // file's RTF.
            if (File.Exists(filename))
            {
                TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                // FileShare.Read lets other processes read the file while it is open here, but not
                // write to it.
                using (FileStream fStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    range.Load(fStream, System.Windows.DataFormats.Rtf);
                    fStream.Close();
                }
            }
        }
    }
}
