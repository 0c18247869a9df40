/*
 * Adds one actions-pane entry whose tag OnAction checks. Choosing it opens the web console at a
 * page that depends on the exact runtime type; the API credential, hard token and RADIUS lists
 * each have their own path. The error-handling wrappers differ only in what they pass to the
 * snap-in's WithErrorHandling: the console dialog, a caller's dialog function, or restart handling
 * switched off.
 */
using System;
using System.Windows.Forms;
using WELVALIA.Management.MMC.Api;
using WELVALIA.Management.MMC.HardTokens;
using WELVALIA.Management.MMC.Radius;
using WELVALIA.Services.Connector;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Action = Microsoft.ManagementConsole.Action;

namespace WELVALIA.Management.MMC
{
    /// <summary>
    /// Base for list views with the same web console action as WelvaliaFormView plus variants of error
    /// handling.
    /// </summary>
    public abstract class WelvaliaMmcListView : MmcListView
    {
        protected ManagementSnapIn SnapIn
        {
            get { return (ManagementSnapIn)base.SnapIn; }
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            ActionsPaneItems.Add(new Action("ALRILIX Web Console",
                "This Management Console for ALRILIX will become obsolete, please use our ALRILIX Web Console instead.", -1, "WebConsoleLinkActionTag"));
        }

        protected override void OnAction(Action action, AsyncStatus status)
        {
            base.OnAction(action, status);

            // A tag that is not a string makes this cast throw InvalidCastException.
            var actionItemTag = (string)action.Tag;

            if (actionItemTag == "WebConsoleLinkActionTag")
            {
                RedirectToWebConsole();
            }
        }

        private void RedirectToWebConsole()
        {
            var thisType = GetType();
            // This is an exact type match, so subclasses get the empty path; both RADIUS lists
            // share one page.
            if (thisType.Equals(typeof(ApiCredentialsListView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("settings/api_credentials"); });
            }
            else if (thisType.Equals(typeof(HardTokenListView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("hardtokens"); });
            }
            else if (thisType.Equals(typeof(RadiusClientListView)) || thisType.Equals(typeof(RadiusServerListView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("components/radius"); });
            }
            else
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole(""); });
            }
        }

        protected void WithErrorHandling(System.Action f)
        {
            SnapIn.WithErrorHandling(f, SnapIn.Console.ShowDialog);
        }

        /// <summary>
        /// Errors are shown through the caller's dialog function, while fatal client errors still
        /// go to SetError.
        /// </summary>
        protected void WithErrorHandling(System.Action f, Func<MessageBoxParameters, DialogResult> dialogFunction)
        {
            SnapIn.WithErrorHandling(f, dialogFunction);
        }

        /// <summary>
        /// Passes false, so a fatal client error shows its message in a dialog instead of moving
        /// the snap-in into HasError and clearing the tree.
        /// </summary>
        protected void WithErrorHandling_DialogOnly(System.Action f)
        {
            SnapIn.WithErrorHandling(f, SnapIn.Console.ShowDialog, false);
        }

        /// <summary>
        /// The caller chooses which dialog function shows the warning.
        /// </summary>
        protected void ShowWarningMessage(string message, string title, Func<MessageBoxParameters,DialogResult> showDialog)
        {
            showDialog(new MessageBoxParameters
            {
                Text = message,
                Caption = title,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Warning
            });
        }
    }
}
