/*
 * Tracks the snap-in state for the root view: _states starts at the enum's default value, and
 * SetRunning or SetError switch it, the latter also storing a message and exception. Both then
 * call NotifyAll so the three state flags are re-read together. Two commands only raise events for
 * the host to handle; the others act directly by copying the exception text to the clipboard or
 * launching the dsa.msc and services.msc consoles.
 */
using WELVALIA.Management.MMC.UI.Utility;
using System.Windows;
using System;
using System.Windows.Forms;
using Clipboard = System.Windows.Forms.Clipboard;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Connector;


namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class RootControlViewModel : ViewModelBase
    {
        private ManagementSnapIn.States _states;
        /// <summary>
        /// Starts empty, so ErrorMessage reads "" until SetError runs.
        /// </summary>
        private string _errorMessage = "";
        private Exception _exception;

        public bool IsStartingUp => _states == ManagementSnapIn.States.StartingUp;
        public bool IsRunning => _states == ManagementSnapIn.States.Running;
        public bool HasError => _states == ManagementSnapIn.States.HasError;
        public string ErrorMessage => _errorMessage;
        public Exception Exception => _exception;

        public RelayCommand StartManagingCommand { get; private set; }
        public RelayCommand OpenLogFolderCommand { get; private set; }
        public RelayCommand CopyExceptionCommand { get; private set; }
        public RelayCommand OpenAducCommand { get; private set; }
        public RelayCommand OpenServicesCommand { get; private set; }
        public event EventHandler OnStartManaging;
        public event EventHandler OnOpenLogFolder;

        public RootControlViewModel()
        {
            StartManagingCommand = new RelayCommand(() => RaiseEvent(OnStartManaging));
            OpenLogFolderCommand = new RelayCommand(() => RaiseEvent(OnOpenLogFolder));
            CopyExceptionCommand = new RelayCommand(() =>
            {
                // Every exception from the clipboard call is caught and ignored, so a failed copy
                // does nothing visible.
                try
                {
                    // copy=true keeps the text on the clipboard after the process exits; the call
                    // retries 5 times, 200 ms apart, while the clipboard is busy, and copies ""
                    // when there is no exception.
                    Clipboard.SetDataObject((Exception == null) ? "" : Exception.ToString(), true, 5, 200);
                }
                catch (Exception) { }
            });
            // Process.Start hands the .msc file name to the shell, which opens the matching
            // console.
            OpenAducCommand = new RelayCommand(() => System.Diagnostics.Process.Start("dsa.msc"));
            OpenServicesCommand = new RelayCommand(() => System.Diagnostics.Process.Start("services.msc"));
        }

        public void SetRunning()
        {
            _states = ManagementSnapIn.States.Running;
            // One state change flips IsStartingUp, IsRunning and HasError together, hence
            // NotifyAll.
            NotifyAll();
        }
        public void SetError(string message, Exception exception = null)
        {
            // The exception is optional; when it is omitted, the copy command puts "" on the
            // clipboard.
            _states = ManagementSnapIn.States.HasError;
            _errorMessage = message;
            _exception = exception;
            NotifyAll();
        }
    }
}
