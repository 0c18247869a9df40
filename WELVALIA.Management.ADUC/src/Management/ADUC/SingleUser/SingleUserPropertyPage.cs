/*
 * An MMC property page whose control holds a single button. A click fetches the selected users
 * from BackgroundUsersConversion, requires exactly one, and shows that user's master recovery key
 * window as a modal dialog. Activating the page sends a usage statistic, and the click handler's
 * failures are passed to ShowError, which uses the parent sheet's message box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using WELVALIA.Management.ADUC.Tools;

namespace WELVALIA.Management.ADUC.SingleUser
{
    /// <summary>
    /// Property page shown when one directory user is selected: opens the user's master recovery
    /// key window.
    /// </summary>
    public class SingleUserPropertyPage : PropertyPage
    {
        private readonly BackgroundUsersConversion _backgroundUsersConversion;

        public SingleUserPropertyPage(BackgroundUsersConversion backgroundUsersConversion)
        {
            Title = WELVALIA.Constants.Aduc.PropertySheetName;
            _backgroundUsersConversion = backgroundUsersConversion;
            var showMrk = new Button { Text = "Master Recovery Key...", Location = new System.Drawing.Point(6, 6), Size = new System.Drawing.Size(160, 23) };
            showMrk.Click += ShowMrkOnClick;
            Control = new UserControl { Controls = { showMrk } };
        }

        protected override void OnSetActive()
        {
            Statistics.SendStatistic("single_user_active");
        }

        private void ShowMrkOnClick(object sender, EventArgs eventArgs)
        {
            ErrorManager.WithErrorHandling(() => {
                // Single throws when zero or several users come back, and that exception falls
                // under the same WithErrorHandling call as any other failure.
                var user = _backgroundUsersConversion.GetUsersWithPossibleWaiting().Single();
                // The using disposes the window once its modal dialog has closed.
                using (var mrkWindow = new MrkWindow(user))
                    mrkWindow.ShowDialog(Control);
            }, ShowError);
        }

        private void ShowError(string error)
        {
            // The message box is opened through ParentSheet, so it is shown by the MMC property
            // sheet that hosts this page.
            ParentSheet.ShowDialog(
                new MessageBoxParameters
                    {
                        Text = error,
                        Caption = "Error",
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Hand
                    });
        }
    }
}
