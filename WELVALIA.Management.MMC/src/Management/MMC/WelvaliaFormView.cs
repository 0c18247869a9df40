/*
 * Base for the snap-in's form views. It adds a web console entry to the actions pane and, when
 * that action is chosen, opens the web console at a page picked by the view's runtime type. It
 * also exposes the snap-in with its concrete type and wraps work in the snap-in's error handling,
 * showing dialogs on the console. Subclasses overriding OnInitialize or OnAction must call the
 * base for the entry to appear and work.
 */
using System;
using System.Windows.Forms;
using WELVALIA.Management.MMC.AdvancedSettings;
using WELVALIA.Management.MMC.LocalLogin;
using WELVALIA.Management.MMC.RemoteDesktop;
using WELVALIA.Management.MMC.Settings;
using WELVALIA.Services.Connector;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;

namespace WELVALIA.Management.MMC
{
    public abstract class WelvaliaFormView : FormView
    {
        protected ManagementSnapIn SnapIn
        {
            get { return (ManagementSnapIn)base.SnapIn; }
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // OnAction matches on this tag string, so the two must stay equal.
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

            // Matching is on the exact type, so a subclass of any listed view falls through to the
            // empty path.
            var thisType = GetType();
            if(thisType.Equals(typeof(AdvancedSettingsFormView)) || thisType.Equals(typeof(SettingsFormView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("settings"); });
            }
            else if(thisType.Equals(typeof(RemoteDesktopFormView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("components/rdp"); });
            }
            else if (thisType.Equals(typeof(LocalLoginFormView)))
            {
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole("components/windows_login"); });
            }
            else
            {
                // Any other view opens the web console with an empty page path.
                WithErrorHandling(() => { WebConsoleHelper.RedirectToWebConsole(""); });
            }
        }

        protected void WithErrorHandling(System.Action f)
        {
            SnapIn.WithErrorHandling(f, SnapIn.Console.ShowDialog);
        }

        /// <summary>
        /// Formats the restart notice and shows it as a warning with one OK button.
        /// </summary>
        protected void ShowCoreRestartMessage()
        {
            ShowWarningMessage(
            String.Format("For the changes to take effect the {0} Core Authentication Service needs " +
                "to be restarted from the {1}.", "ALRILIX", "Services Console"),
            "Core Authentication Service restart required");
        }

        protected void ShowWarningMessage(string message, string title)
        {
            SnapIn.Console.ShowDialog(new Microsoft.ManagementConsole.Advanced.MessageBoxParameters
            {
                Text = message,
                Caption = title,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Warning
            });
        }
    }
}
