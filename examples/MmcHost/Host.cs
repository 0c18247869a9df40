using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using View = Microsoft.ManagementConsole.View;
using WELVALIA.Management.MMC;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.Root;

namespace MmcHost
{
    /// <summary>
    /// The console's side: selects nodes (creating and showing their views), chooses actions and
    /// answers dialogs, writing what each view shows.
    /// </summary>
    public class Host
    {
        private readonly TextWriter _out;

        public Host(TextWriter output)
        {
            _out = output;
        }

        /// <summary>
        /// Prints a message box and answers it: Yes to a question, else OK.
        /// </summary>
        public static DialogResult AnswerYes(MessageBoxParameters p)
        {
            System.Console.WriteLine("[dialog] {0}: {1}", p.Caption, p.Text);
            return p.Buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
        }

        /// <summary>
        /// Loads the snap-in and selects its root node, as the console does on opening it.
        /// </summary>
        public ManagementSnapIn Start()
        {
            var snapIn = new ManagementSnapIn();
            Show(snapIn.RootNode);
            return snapIn;
        }

        /// <summary>
        /// Selects each node below this one in turn, showing its view.
        /// </summary>
        public void Walk(ScopeNode node, int depth = 0)
        {
            foreach (var child in node.Children.ToList())
            {
                _out.WriteLine("{0}- {1}", new string(' ', depth * 2), child.DisplayName);
                if (child.ViewDescriptions.Count > 0)
                    Show(child);
                Walk(child, depth + 1);
            }
        }

        public View Show(ScopeNode node)
        {
            var view = node.HostShowView();
            Report(view);
            return view;
        }

        private void Report(View view)
        {
            if (view is MmcListView list)
            {
                foreach (var row in list.ResultNodes)
                    _out.WriteLine("    | {0} | {1}", row.DisplayName, string.Join(" | ", row.SubItemDisplayNames));
            }
            else if (view is RootFormView root)
            {
                _out.WriteLine("    state: {0}", root.ViewModel.IsRunning ? "running" : root.ViewModel.HasError ? "error: " + root.ViewModel.ErrorMessage : "starting");
            }
            else if (view is DomainFormView domain)
            {
                foreach (var server in domain.ViewModel.Servers.Servers)
                    _out.WriteLine("    server {0} {1} {2} {3}", server.Hostname, server.State, server.Endpoint, server.Version);
                _out.WriteLine("    subscription: {0}", domain.ViewModel.License.MainMessage.Message);
                _out.WriteLine("    version: {0}", domain.ViewModel.ProductVersion.MainMessage.Message);
            }
        }
    }
}
