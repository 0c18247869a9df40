/*
 * Modal dialog that hosts a WPF import control inside a Windows Forms window. The control's view
 * model raises select-file and load events, and this form handles both. On load, the file must
 * exist and parse as XML; its text is then sent to the management API together with the view
 * model's password. DialogResult is set to OK, which closes the modal form, only when at least one
 * token is imported. Errors from the service call go to the snap-in's error handling, shown as
 * console dialogs.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.IO;
using Microsoft.Win32;
using NLog;

using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Utilities;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.HardTokens
{
    public class ImportHardTokensForm : Form
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private ElementHost _elementHost;
        private ImportHardTokensControl _importHardTokensControl;

        private readonly ImportHardTokensControlViewModel _viewModel;

        private ManagementSnapIn _snapIn;

        /// <summary>
        /// Pairs of description and pattern. The first pair, XML, is the default filter.
        /// </summary>
        private const string ImportFileFilter = "XML Files (*.xml)|*.xml|PSKC files (*.pskc)|*.pskc|Text files (*.txt)|*.txt|All files (*.*)|*.*";

        /// <summary>
        /// Instantiates a new instance of the ImportHardTokensForm class
        /// </summary>
        public ImportHardTokensForm(ManagementSnapIn snapIn)
        {
            _snapIn = snapIn;

            // Must run before DataContext is set below, because it creates
            // _importHardTokensControl.
            InitializeComponent();

            _viewModel = new ImportHardTokensControlViewModel();

            _viewModel.OnSelectFile += OnHardTokenSelectFile;
            _viewModel.OnLoadHardTokens += OnLoadHardTokensFile;

            _importHardTokensControl.DataContext = _viewModel;

            CenterToScreen();
        }

        public void OnHardTokenSelectFile(object sender, EventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = ImportFileFilter
            };

            bool? result = dlg.ShowDialog();

            // ShowDialog returns a nullable bool, and only true stores the path. Cancelling keeps
            // any earlier path.
            if (result == true)
                _viewModel.PathToPskcFile = dlg.FileName;
        }

        public void OnLoadHardTokensFile(object sender, EventArgs e)
        {
            //Validate file exists
            if (!File.Exists(_viewModel.PathToPskcFile))
            {
                System.Windows.MessageBox.Show("The specified file does not exist.", "File not found", MessageBoxButton.OK);
                return;
            }

            string pskcContents = LoadFile(_viewModel.PathToPskcFile);

            // LoadFile returns null when reading or XML parsing fails. An empty file fails
            // parsing, so it also ends here.
            if (string.IsNullOrEmpty(pskcContents))
            {
                System.Windows.MessageBox.Show("The specified file is invalid.", "File invalid", MessageBoxButton.OK);
                return;
            }

            // Only the length and a checksum of the contents are logged, not the text itself.
            Logger.Debug("PSKC contents length: {0}", pskcContents.Length);
            Logger.Debug("PSKC checksum: {0}", HashHelper.GetChecksum(pskcContents));

            HardTokenImportResult importedTokenResult = null;

            // Becomes true only if the service call returns. Otherwise the method stops, with no
            // count message.
            bool success = false;

            WithErrorHandling(() =>
            {
                importedTokenResult = Connector.Instance.ApiService_Management.ImportHardTokensFromPskc(pskcContents, _viewModel.Password);
                success = true;
            });

            if (!success)
                return;

            int numberOfImportedTokens = importedTokenResult.ImportedHardTokens.Count;
            // Both branches show the same count. With zero imported, the form stays open for
            // another try.
            if (numberOfImportedTokens == 0)
            {
                System.Windows.MessageBox.Show(string.Format("Number of hard tokens imported: {0}", numberOfImportedTokens), "Result", MessageBoxButton.OK);
            }
            else
            {
                System.Windows.MessageBox.Show(string.Format("Number of hard tokens imported: {0}", numberOfImportedTokens), "Result", MessageBoxButton.OK);
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        /// <summary>
        /// Reads the whole file and parses it only to check that it is XML. The parsed document is
        /// discarded and the raw text returned. Any exception is logged and gives null.
        /// </summary>
        private static string LoadFile(string fileName)
        {
            try
            {
                string file = File.ReadAllText(fileName);

                var xmlDoc = XmlUtils.CreateSafeXmlDocument();
                xmlDoc.LoadXml(file);

                return file;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error attempting to load file '{0}'.", fileName);

                return null;
            }
        }

        /// <summary>
        /// The element host fills the form, so the WPF control resizes with it. The border is fixed
        /// and maximize is off.
        /// </summary>
        private void InitializeComponent()
        {
            this._elementHost = new ElementHost();
            this._importHardTokensControl = new ImportHardTokensControl();
            this.SuspendLayout();
            // 
            // _elementHost
            // 
            this._elementHost.Location = new System.Drawing.Point(-2, 0);
            this._elementHost.Name = "_elementHost";
            this._elementHost.Size = new System.Drawing.Size(516, 232);
            this._elementHost.TabIndex = 0;
            this._elementHost.Text = "elementHost1";
            this._elementHost.Child = _importHardTokensControl;
            this._elementHost.Dock = DockStyle.Fill;
            //
            // Icon
            //
            this.Icon = Properties.Resources.ALRILIX_ICON;
            //
            // resize
            //
            this.ClientSize = new System.Drawing.Size(513, 231);
            //
            // Form
            // 
            this.Controls.Add(this._elementHost);
            this.Name = "ImportHardTokensForm";
            this.Text = "Import Hard Tokens";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ResumeLayout(false);
        }

        private void WithErrorHandling(Action f)
        {
            // Errors are reported through the console's ShowDialog, with produceRestartExceptions
            // set to false.
            _snapIn.WithErrorHandling(f, _snapIn.Console.ShowDialog, produceRestartExceptions: false);
        }
    }
}
