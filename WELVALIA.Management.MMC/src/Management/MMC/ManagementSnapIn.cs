/*
 * Hosts the snap-in. The constructor configures logging and the connector, then creates the root
 * node in the StartingUp state. CreateSubNodes adds the domain node once and moves to Running
 * unless an error was recorded. Nodes, views and property pages send their work through
 * WithErrorHandling, which turns exceptions into logged error dialogs. A fatal client error goes
 * to SetError instead, which records it, raises OnRootRefreshRequest and clears the tree.
 * ScopeNodeMap is shared by the nodes so they can find each other by tab.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;
using System.Windows.Threading;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.Root;
using WELVALIA.Services.Connector;
using ConnectionConfig = WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Shared.Statistics.Mmc;
using WELVALIA.Utilities.Logging;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using NLog;
using Action = System.Action;

namespace WELVALIA.Management.MMC
{
    /// <summary>
    /// Registers the snap-in with MMC under this identifier, display name and description, and
    /// names its configuration file.
    /// </summary>
    [SnapInSettings("{308110CE-E31F-4DE1-B9D8-D406EACF9E80}",
        DisplayName = "SOLVEREN Secure Authentication",
        Description = "SOLVEREN Secure Authentication Management Console",
        ConfigurationFile = "WELVALIA.Management.MMC.dll.config")]
    public class ManagementSnapIn : SnapIn
	{
	    /// <summary>
	    /// Log file name handed to the logging setup in the constructor.
	    /// </summary>
	    private const string LogFileName = "Mmc";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public enum States
	    {
	        StartingUp,
	        Running,
	        HasError,
	    }

        /// <summary>
        /// Set before the domain node is created, so a failed creation is not retried on a later
        /// call.
        /// </summary>
        private bool _subNodesCreated;
        /// <summary>
        /// Set only by SetError; SetNotError leaves the last message and exception in place.
        /// </summary>
        public string ErrorMessage { get; private set; }
        public Exception ErrorException { get; private set; }
        public States State { get; private set; }

        /// <summary>
        /// Raised by SetError and SetNotError after State has changed, so handlers see the new
        /// state.
        /// </summary>
        public EventHandler OnRootRefreshRequest;
        /// <summary>
        /// Holds at most one node per tab; DomainNode adds itself and consults the map to add or
        /// remove children.
        /// </summary>
        public Dictionary<MmcTabs, ScopeNode> ScopeNodeMap = new Dictionary<MmcTabs, ScopeNode>();

        public ManagementSnapIn()
        {
            Application.EnableVisualStyles();

            WelvaliaLoggingConfiguration.ConfigureApplicationLogging(LogFileName);
            Connector.SetDefaultConfig(ConnectionConfig.ConfigCreator.CreateForManagementComponents("mmc", 10));

            State = States.StartingUp;

            RootNode = new RootNode();
        }

        protected override void OnShutdown(AsyncStatus status)
        {
            // Ends the WPF dispatcher of the thread this is called on.
            Dispatcher.CurrentDispatcher.InvokeShutdown();
        }


        public void CreateSubNodes()
        {
            // Guard so repeated calls never add a second DomainNode; the state is set to Running
            // unless an error was set meanwhile.
            if (_subNodesCreated == false)
            {
                _subNodesCreated = true;

                WithErrorHandling(() =>
                {
                    RootNode.Children.Add(new DomainNode());
                });
            }

            // Example: if the DomainNode constructor raised a fatal client error, SetError set
            // HasError and that state is kept here.
            if (State != States.HasError)
            {
                State = States.Running;
            }
        }

        protected void WithErrorHandling(Action f)
        {
            // Uses the console's dialog with produceRestartExceptions left true, so fatal client
            // errors go to SetError.
            WithErrorHandling(f, Console.ShowDialog);
        }

        /// <summary>
        /// Runs f and turns any exception into a logged error dialog. The catch order matters: the
        /// specific exception types must stay ahead of WelvaliaException and Exception. A fatal client
        /// error returns without a dialog while produceRestartExceptions is set, because SetError
        /// moves the snap-in into the error state instead.
        /// </summary>
        public void WithErrorHandling(Action f, Func<MessageBoxParameters, DialogResult> buttonClickAction, bool produceRestartExceptions = true)
        {
            // Stays null when f succeeds. A fatal client error with produceRestartExceptions set
            // returns before any dialog; with the flag false it falls through and shows its
            // message like any other error.
            string error = null;
            try
            {
                f();
            }
            catch (WelvaliaFatalClientException ex)
            {
                error = ex.Message;
                Logger.Error(error);
                if (produceRestartExceptions)
                {
                    SetError(error, ex);
                    return;
                }
            }
            catch (WelvaliaFailed2FA)
            {
                error = "Two factor authentication is not supported in MMC. When using account with 2FA enabled, please use Web Console.";
                Logger.Error(error);
            }
            catch (WelvaliaException ex)
            {
                error = ex.Message;
                Logger.Error(error);
            }
            catch (Exception ex)
            {
                // Example: a NullReferenceException yields the product name, then the exception
                // type with its message in parentheses.
                error =
                    $"Internal error in { "SOLVEREN Secure Authentication"}.\n{ ex.GetType()} ({ex.Message})";
                Logger.Error(ex, error);
                // The inner exception's message and stack trace are logged separately, or
                // "Nothing" when there is none.
                Logger.Error("Inner exception contains the following: {0}", ex.InnerException != null ? ex.InnerException.Message : "Nothing");
                Logger.Error("Stack trace contains the following: {0}", ex.InnerException != null ? ex.InnerException.StackTrace : "Nothing");
            }

            // A WelvaliaException with an empty message produces only the log entry and no dialog.
            if (!string.IsNullOrEmpty(error))
            {
                try
                {
                    buttonClickAction(new MessageBoxParameters
                    {
                        Text = error,
                        Caption = "Error",
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Error
                    });
                }
                catch (InvalidOperationException)
                {
                    // The dialog function threw InvalidOperationException, so the error is only
                    // logged.
                    Logger.Error("Not showing error message: {0}", error);
                }
            }
        }

        public void SetNotError()
        {
            // Does not clear ErrorMessage or ErrorException, and does not rebuild the children
            // removed by SetError.
            State = States.Running;

            if (OnRootRefreshRequest != null)
            {
                OnRootRefreshRequest(this, new EventArgs());
            }
        }

        private void SetError(string message, Exception exception = null)
        {
            // The fields are set before the event so handlers can read the error; the children are
            // cleared after it.
            State = States.HasError;
            ErrorMessage = message;
            ErrorException = exception;

            if (OnRootRefreshRequest != null)
            {
                OnRootRefreshRequest(this, new EventArgs());
            }

            RootNode.Children.Clear();
        }
	}
}
