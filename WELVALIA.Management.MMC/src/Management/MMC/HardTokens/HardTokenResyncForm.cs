/*
 * Hosts a WPF resync control inside a Windows Forms dialog and drives the form from the events of
 * the control's view model. The constructor runs InitializeComponent first, because the control
 * that the view model is bound to is created there. A resync click checks both OTPs and calls the
 * management service through the snap-in's error handling. Only after that call returns does the
 * form set DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Drawing;

using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Services.Connector;

namespace WELVALIA.Management.MMC.HardTokens
{
    /// <summary>
    /// Modal form that asks for two OTPs and resynchronizes the given token. It closes with OK only
    /// when the service call succeeds.
    /// </summary>
    public class HardTokenResyncForm : Form
    {
        private HardTokenResyncViewModel _viewModel;
        private ElementHost _elementHost;
        private HardTokenResyncControl _hardTokenResyncControl;
        private ManagementSnapIn _snapIn;

        private readonly string _serialNumber = string.Empty;

        public HardTokenResyncForm(ManagementSnapIn snapIn, string serialNumber)
        {
            _snapIn = snapIn;
            _serialNumber = serialNumber;

            InitializeComponent();

            _viewModel = new HardTokenResyncViewModel();
            _viewModel.ResyncButtonClicked += ResyncButtonClicked;
            _viewModel.CancelButtonClicked += CancelButtonClicked;
            _viewModel.SerialNumber = _serialNumber;

            // The OTPs that ResyncButtonClicked checks are read from this view model, which is the
            // control's WPF binding source.
            _hardTokenResyncControl.DataContext = _viewModel;

            CenterToScreen();
        }

        private void CancelButtonClicked(object sender, EventArgs e)
        {
            // Setting DialogResult to Cancel closes the modal form, and ResyncToken in the list
            // view then shows no message.
            DialogResult = DialogResult.Cancel;
        }

        private void ResyncButtonClicked(object sender, EventArgs e)
        {
            // Two OTPs are needed to resynchronize; if either is missing the dialog stays open and
            // shows a prompt.
            if (string.IsNullOrEmpty(_viewModel.FirstOtp) || string.IsNullOrEmpty(_viewModel.SecondOtp))
            {
                _viewModel.ErrorMessage = "Please enter two consecutive OTPs";
                return;
            }

            bool success = false;
            // A WelvaliaException is caught inside the lambda and shown on the form, so the user
            // can correct the OTPs. Other exceptions go to the snap-in handler, and success stays
            // false.
            WithErrorHandling(() =>
            {
                try
                {
                    Connector.Instance.ApiService_Management.ResynchronizeHardToken(_serialNumber, _viewModel.FirstOtp, _viewModel.SecondOtp);
                    success = true;
                }
                catch (Services.Interfaces.Exceptions.WelvaliaException ex)
                {
                    _viewModel.ErrorMessage = ex.Message;
                }
            });

            if (!success)
                return;

            // Setting DialogResult closes the modal form.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The control fills the 430 by 345 client area because of Dock Fill, so the Location set
        /// below has no effect.
        /// </summary>
        private void InitializeComponent()
        {
            this._elementHost = new System.Windows.Forms.Integration.ElementHost();
            this._hardTokenResyncControl = new WELVALIA.Management.MMC.UI.Controls.HardTokenResyncControl();
            this.SuspendLayout();
            // 
            // _elementHost
            // 
            this._elementHost.Location = new System.Drawing.Point(-2, 0);
            this._elementHost.Name = "_elementHost";
            this._elementHost.TabIndex = 0;
            this._elementHost.Text = "_elementHost";
            this._elementHost.Child = _hardTokenResyncControl;
            this._elementHost.Dock = DockStyle.Fill;
            //
            // Icon
            //
            this.Icon = Properties.Resources.ALRILIX_ICON;
            //
            //resize
            //
            this.ClientSize = new Size(430, 345);
            //
            // Form
            // 
            this.Controls.Add(this._elementHost);
            this.Name = "HardTokenResyncForm";
            this.Text = "Resynchronize Token";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ResumeLayout(false);
        }

        private void WithErrorHandling(Action f)
        {
            // Restart exceptions are turned off so a failure inside this modal form does not
            // trigger a snap-in restart.
            _snapIn.WithErrorHandling(f, _snapIn.Console.ShowDialog, produceRestartExceptions: false);
        }
    }
}
