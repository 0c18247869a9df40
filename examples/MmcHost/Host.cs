using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using WELVALIA.Management.MMC;
using WELVALIA.Management.MMC.Computers;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.Radius;
using WELVALIA.Management.MMC.HardTokens;
using WELVALIA.Management.MMC.Root;
using WELVALIA.Management.MMC.Settings;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Shared.Statistics.Mmc;
using Action = Microsoft.ManagementConsole.Action;
using MmcConsole = Microsoft.ManagementConsole.Console;
using View = Microsoft.ManagementConsole.View;

namespace MmcHost
{
    /// <summary>
    /// The console's side: selects nodes (creating and showing their views), chooses actions and
    /// answers dialogs (Yes to a question, else OK), writing what each view shows.
    /// </summary>
    public class Host
    {
        private readonly TextWriter _out;

        public Host(TextWriter output)
        {
            _out = output;
        }

        /// <summary>
        /// The root node's view, which shows the snap-in's state.
        /// </summary>
        public RootFormView Root { get; private set; }

        /// <summary>
        /// Loads the snap-in and selects its root node, as the console does on opening it.
        /// </summary>
        public ManagementSnapIn Start()
        {
            MmcConsole.HostMessageBoxHandler = p =>
            {
                _out.WriteLine("[dialog] {0}: {1}", p.Caption, p.Text);
                return p.Buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
            };
            // Under Mono, the HTTP client finishes its requests through the calling thread's
            // synchronization context, which this thread blocks while it waits for the answer:
            // WinForms must not install its own here.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            var snapIn = new ManagementSnapIn();
            Root = (RootFormView)Show(snapIn.RootNode);
            return snapIn;
        }

        /// <summary>
        /// Selects each node below this one in turn, showing its view; a node taken out of the
        /// tree meanwhile (the snap-in clears it on a fatal error) is left.
        /// </summary>
        public void Walk(ScopeNode node, int depth = 0)
        {
            foreach (var child in node.Children.ToList())
            {
                if (child.Parent != node)
                    continue;
                _out.WriteLine("{0}- {1}", new string(' ', depth * 2), child.DisplayName);
                if (child.ViewDescriptions.Count > 0)
                    Show(child);
                if (child.Parent == node)
                    Walk(child, depth + 1);
            }
        }

        public View Show(ScopeNode node)
        {
            var view = node.HostShowView();
            Report(view);
            return view;
        }

        /// <summary>
        /// On each RADIUS server: adds a client, then deletes it.
        /// </summary>
        public void RadiusClients(ManagementSnapIn snapIn)
        {
            foreach (var server in snapIn.ScopeNodeMap[MmcTabs.Radius].Children.ToList())
            {
                _out.WriteLine("RADIUS clients of {0}:", server.DisplayName);
                var clients = (MmcListView)Show(server);
                clients.HostAction(Tagged(clients.ActionsPaneItems, "NewClient"));
                _out.WriteLine("  after adding one:");
                Report(clients);
                // Properties of the new client: a name, an address and a secret, then OK.
                clients.SelectionData.ShowPropertySheet("RADIUS Client Properties");
                var sheet = clients.SelectionData.HostPropertySheet;
                var client = ((RadiusClientPropertyPage)sheet.Pages[0]).ViewModel;
                client.Name = "vpn";
                client.IpAddress = "192.0.2.10";
                client.SharedSecret = "s3cret";
                sheet.HostOK();
                _out.WriteLine("  after editing it:");
                Report(clients);
                clients.HostDelete();
                _out.WriteLine("  after deleting it:");
                Report(clients);
            }
        }

        /// <summary>
        /// Adds a set of API credentials under this name (its property sheet opens; OK closes it) and lists them.
        /// </summary>
        public void ApiCredentials(ManagementSnapIn snapIn, string name = "MMC set")
        {
            _out.WriteLine("API credentials:");
            var credentials = (MmcListView)Show(snapIn.ScopeNodeMap[MmcTabs.AuthApi]);
            // The new set's property sheet opens: it is named, then closed with OK.
            credentials.HostAction(Tagged(credentials.ActionsPaneItems, "NewCredentials"));
            var sheet = credentials.SelectionData.HostPropertySheet;
            ((WpfPropertyPageFor<AuthApiCredentialsControl, AuthApiCredentialsViewModel>)sheet.Pages[0]).ViewModel.Name = name;
            sheet.HostOK();
            _out.WriteLine("  after adding a set:");
            Report(credentials);
        }

        /// <summary>
        /// Imports the tokens of a PSKC file through the import window, as a user filling it in.
        /// </summary>
        public void ImportHardTokens(ManagementSnapIn snapIn, string pskcFile, string password)
        {
            _out.WriteLine("hard tokens:");
            var tokens = (MmcListView)Show(snapIn.ScopeNodeMap[MmcTabs.HardTokens]);
            WhenOpen<ImportHardTokensForm>(form =>
            {
                // The user types the file path and password into the window's fields.
                var viewModel = (ImportHardTokensControlViewModel)typeof(ImportHardTokensForm)
                    .GetField("_viewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                viewModel.PathToPskcFile = pskcFile;
                viewModel.Password = password;
                form.OnLoadHardTokensFile(form, EventArgs.Empty);
            });
            tokens.HostAction(Tagged(tokens.ActionsPaneItems, "Import"));
            _out.WriteLine("  after importing {0}:", Path.GetFileName(pskcFile));
            Report(tokens);
        }

        /// <summary>
        /// Opens the AD FS computers window from Basic Settings.
        /// </summary>
        public void OpenComputers(ManagementSnapIn snapIn)
        {
            var domain = snapIn.ScopeNodeMap[MmcTabs.Domain];
            var settings = (SettingsFormView)domain.Children.OfType<SettingsNode>().Single().HostShowView();
            WhenOpen<ComputersForm>(form => _out.WriteLine("window open: {0}", form.Text));
            settings.ViewModel.ADFS.Computers.ShowComputersCommand.Execute(null);
        }

        /// <summary>
        /// Once a window of this type is open (shown modally by the code), hands it to the action,
        /// then closes it if it is still open.
        /// </summary>
        private static void WhenOpen<TForm>(Action<TForm> action) where TForm : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault();
                if (form == null || !form.Visible)
                    return;
                timer.Dispose();
                action(form);
                if (form.Visible)
                    form.Close();
            };
            timer.Start();
        }

        public static string State(RootFormView root)
        {
            return root.ViewModel.IsRunning ? "running" : root.ViewModel.HasError ? "error: " + root.ViewModel.ErrorMessage : "starting";
        }

        private static Action Tagged(ActionsPaneItemCollection items, string tag)
        {
            return items.OfType<Action>().Single(a => (string)a.Tag == tag);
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
                _out.WriteLine("    {0}", State(root));
            }
            else if (view is DomainFormView domain)
            {
                foreach (var server in domain.ViewModel.Servers.Servers)
                    _out.WriteLine("    server {0}: {1}, {2}, version {3}", server.Hostname, server.State, server.Endpoint, server.Version);
                _out.WriteLine("    subscription: {0}", domain.ViewModel.License.MainMessage.Message);
                _out.WriteLine("    product version: {0}", domain.ViewModel.ProductVersion.MainMessage.Message);
            }
        }
    }
}
