/*
 * Builds the multi-user page in code: a checkbox list view keyed by each user's string form, three
 * three-state boxes, two buttons and a web console link that starts hidden. Button clicks are
 * re-raised as this control's own events for the owner to act on. Any change to a state box marks
 * the control dirty, and DirtyChanged fires once per transition until the owner calls ClearDirty.
 * The owner fills rows with AddUser and reads choices back through SelectedUsers and the three
 * state properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WELVALIA.Management.ADUC.Tools;
using WELVALIA.Services.Connector;

namespace WELVALIA.Management.ADUC.MultiUser
{
    /// <summary>
    /// The multi-user page's control: one row per user (checked rows are the selected users), three
    /// three-state boxes for SMS, mobile OTP and push (indeterminate leaves users as they are), the
    /// unlock and send-application buttons and a web console link.
    /// </summary>
    public class MultiUserControl : UserControl
    {
        /// <summary>
        /// Raised with BooleanChangedArgs carrying the old and new dirty values, and only when the
        /// value actually changes.
        /// </summary>
        public event EventHandler DirtyChanged;
        public event EventHandler UnlockAccountClicked;
        public event EventHandler SendApplicationClicked;

        private readonly ListView usersList = new ListView { View = System.Windows.Forms.View.Details, CheckBoxes = true, FullRowSelect = true, Location = new System.Drawing.Point(6, 6), Size = new System.Drawing.Size(398, 200), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly CheckBox smsToken = NewStateBox("SMS-OTP", 216);
        private readonly CheckBox mobileTokenOtp = NewStateBox("Mobile OTP", 240);
        private readonly CheckBox mobileTokenPush = NewStateBox("Mobile Push", 264);
        private readonly LinkLabel webConsoleLink = new LinkLabel { Text = "Open in " + WebConsoleHelper.WebConsoleName, AutoSize = true, Location = new System.Drawing.Point(6, 330), Visible = false };
        /// <summary>
        /// Empty until SetWebConsoleLink runs. The link stays invisible until then, so its click
        /// handler never sees this default.
        /// </summary>
        private string _webConsolePath = "";
        private bool _dirty;

        public MultiUserControl()
        {
            usersList.Columns.Add("User", 110);
            usersList.Columns.Add("Locked", 48);
            usersList.Columns.Add("2FA methods", 102);
            usersList.Columns.Add("Last success", 80);
            usersList.Columns.Add("Failures", 52);
            var unlock = new Button { Text = "Unlock Account", Location = new System.Drawing.Point(6, 296), Size = new System.Drawing.Size(120, 23) };
            var sendApplication = new Button { Text = "Send Application", Location = new System.Drawing.Point(132, 296), Size = new System.Drawing.Size(120, 23) };
            // Re-raised with this control as the sender. With no subscriber attached, the click
            // does nothing.
            unlock.Click += (sender, e) => UnlockAccountClicked?.Invoke(this, e);
            sendApplication.Click += (sender, e) => SendApplicationClicked?.Invoke(this, e);
            // The redirect is handed to ErrorManager.WithErrorHandling, with ShowError as its
            // error callback, so failures can be shown in a message box owned by this control.
            webConsoleLink.LinkClicked += (sender, e) => ErrorManager.WithErrorHandling(() => WebConsoleHelper.RedirectToWebConsole(_webConsolePath), ShowError);
            // Only the three state boxes mark the page dirty; checking or unchecking users in the
            // list does not.
            foreach (var box in new[] { smsToken, mobileTokenOtp, mobileTokenPush })
                box.CheckStateChanged += (sender, e) => SetDirty(true);
            Controls.AddRange(new Control[] { usersList, smsToken, mobileTokenOtp, mobileTokenPush, unlock, sendApplication, webConsoleLink });
            Size = new System.Drawing.Size(410, 360);
        }

        public List<BackgroundUsersConversion.UserAndRealm> SelectedUsers
        {
            // The cast relies on AddUser having set every item's Tag to a UserAndRealm.
            get { return usersList.Items.Cast<ListViewItem>().Where(item => item.Checked).Select(item => (BackgroundUsersConversion.UserAndRealm)item.Tag).ToList(); }
        }

        public CheckState SmsTokenState
        {
            get { return smsToken.CheckState; }
        }

        public CheckState MobileTokenOTPState
        {
            get { return mobileTokenOtp.CheckState; }
        }

        public CheckState MobileTokenPushState
        {
            get { return mobileTokenPush.CheckState; }
        }

        /// <summary>
        /// A user already listed (a reload) gets its row updated and keeps its check.
        /// </summary>
        public void AddUser(BackgroundUsersConversion.UserAndRealm user, bool locked, string twoFactorMode, DateTime? lastSuccess, long failures)
        {
            // The user's ToString is both the first column and the item's Name, so two users with
            // the same string form share one row.
            var key = user.ToString();
            // A null lastSuccess shows as "Never", and the date is formatted with the current
            // culture.
            var values = new[] { key, locked ? "Yes" : "No", twoFactorMode, lastSuccess?.ToString() ?? "Never", failures.ToString() };
            // Items[string] looks up an item by Name and returns null when none matches.
            var item = usersList.Items[key];
            if (item == null)
            {
                // New rows start checked, so every newly added user is selected by default.
                item = new ListViewItem(values) { Name = key, Checked = true };
                usersList.Items.Add(item);
            }
            else
            {
                for (var i = 0; i < values.Length; i++)
                    item.SubItems[i].Text = values[i];
            }
            // Tag is reassigned on reloads too, so SelectedUsers returns the latest UserAndRealm
            // object for that row.
            item.Tag = user;
        }

        public void SetWebConsoleLink(string path)
        {
            _webConsolePath = path;
            webConsoleLink.Visible = true;
        }

        public void ClearDirty()
        {
            SetDirty(false);
        }

        private void SetDirty(bool dirty)
        {
            // Returning early stops repeated DirtyChanged events for the same state, for example
            // when a second box changes while the page is already dirty.
            if (_dirty == dirty)
                return;
            var old = _dirty;
            _dirty = dirty;
            DirtyChanged?.Invoke(this, new BooleanChangedArgs(old, dirty));
        }

        private void ShowError(string error)
        {
            MessageBox.Show(this, error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static CheckBox NewStateBox(string text, int top)
        {
            // Indeterminate means leave users unchanged. It is set in the initializer, before the
            // constructor attaches CheckStateChanged, so this initial state does not mark the page
            // dirty.
            return new CheckBox { Text = text, ThreeState = true, CheckState = CheckState.Indeterminate, AutoSize = true, Location = new System.Drawing.Point(6, top) };
        }
    }
}
