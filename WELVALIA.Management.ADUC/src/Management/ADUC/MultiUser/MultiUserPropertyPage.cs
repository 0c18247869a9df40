/*
 * MMC property page shown for a selection of several users. It lists each user's lockout and
 * two-factor state and lets an admin switch SMS, mobile OTP and mobile push on or off, unlock
 * locked accounts, or send the application. Users come from BackgroundUsersConversion. Each action
 * runs inside ErrorManager's error handling and loading indicator and makes one Connector API call
 * per user behind a progress window. Successes and failures are collected into dictionaries keyed
 * by the user's text, shown in a results window, and then the page reloads. OnSetActive checks
 * permissions before the first load. Apply and OK save through the same SaveChanges path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WELVALIA.Management.ADUC.Tools;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using NLog;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Management.ADUC.MultiUser
{
    public class MultiUserPropertyPage : PropertyPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly MultiUserControl _control;
        /// <summary>
        /// Set only after a Reload finishes; while true, Reload(false) does nothing, so only forced
        /// reloads rebuild the list.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Set by OnApply and cleared by OnSetActive, which then skips the "multi_user_active"
        /// statistic once.
        /// </summary>
        private bool _willReloadAfterOnApply;
        private BackgroundUsersConversion _backgroundUsersConverison;

        /// <summary>
        /// Not cached: every read calls GetUsersWithPossibleWaiting again, and SetWebConsoleLink
        /// reads it up to four times.
        /// </summary>
        private List<BackgroundUsersConversion.UserAndRealm> _users
        {
            get { return _backgroundUsersConverison.GetUsersWithPossibleWaiting(); }
        }

        /// <summary>
        /// Wires the control's dirty, unlock and send events to this page before storing the user
        /// source.
        /// </summary>
        public MultiUserPropertyPage(BackgroundUsersConversion backgroundUsersConverison)
        {
            Title = WELVALIA.Constants.Aduc.PropertySheetName;
            Control = _control = new MultiUserControl();
            _control.DirtyChanged += ControlOnDirtyChanged;
            _control.UnlockAccountClicked += ControlOnUnlockAccountClicked;
            _control.SendApplicationClicked += ControlOnSendApplicationClicked;
            _backgroundUsersConverison = backgroundUsersConverison;
        }

        /// <summary>
        /// Sends the application to every selected user. If unapplied changes exist and the admin
        /// declines, or saving fails, the page reloads and nothing is sent.
        /// </summary>
        private void ControlOnSendApplicationClicked(object sender, EventArgs eventArgs)
        {
            Dictionary<string, Exception> failures = new Dictionary<string, Exception>();
            Dictionary<string, string> successes = new Dictionary<string, string>();

            if (!PromptAndChangesSaved("Send Application"))
            {
                ErrorManager.WithErrorHandling(() => {
                    ErrorManager.WithLoadingIndicator(() => {
                        Reload(true);
                    });
                }, ShowError);
                return;
            }

            ErrorManager.WithErrorHandling(() => {
                ErrorManager.WithLoadingIndicator(() => {
                    // Selection is read once, so the loop, the progress total and the summary
                    // total all use the same list.
                    List<BackgroundUsersConversion.UserAndRealm> users = _control.SelectedUsers;
                    // The increment sits in finally, so a failed user still advances the bar and
                    // it reaches users.Count.
                    WithProgressWindow(users.Count, progressWindow => {
                        foreach (var user in users)
                        {
                            try
                            {
                                var url = Connector.Instance.ApiService_Management
                                    .Provision(user.Realm, user.UserName);
                                successes.Add(user.ToString(),
                                    string.Format("The application URL {0} has been sent to the user.", url));
                            }
                            catch (Exception ex)
                            {
                                failures.Add(user.ToString(), ex);
                            }
                            finally
                            {
                                progressWindow.Increment(1);
                            }
                        }
                    });

                    // Skipped only when no user was selected, since every attempt lands in exactly
                    // one of the two dictionaries.
                    if (failures.Count > 0 || successes.Count > 0)
                    {
                        ShowMessageWindow(users.Count, successes.Count, failures.Count, messageWindow => {
                            foreach (var failure in failures)
                                messageWindow.AddMessage(failure.Key, "Error", failure.Value.ToString());
                            foreach (var success in successes)
                                messageWindow.AddMessage(success.Key, "Info", success.Value);
                        });
                    }
                    Reload(true);
                });
            }, ShowError);
        }

        /// <summary>
        /// Unlocks the selected users whose profile reports TwoFactorAuthLocked; unlocked users are
        /// skipped without a call.
        /// </summary>
        private void ControlOnUnlockAccountClicked(object sender, EventArgs eventArgs)
        {
            Dictionary<string, Exception> failures = new Dictionary<string, Exception>();
            List<string> successes = new List<string>();

            ErrorManager.WithErrorHandling(() => {
                ErrorManager.WithLoadingIndicator(() => {
                    List<BackgroundUsersConversion.UserAndRealm> selectedUsers = _control.SelectedUsers;
                    // Progress total counts all selected users but only locked ones increment it,
                    // e.g. 5 selected with 2 locked gives 2 of 5 steps.
                    WithProgressWindow(selectedUsers.Count, progressWindow => {
                        // GetUserProfiles fetches every profile eagerly before the first unlock,
                        // and a failure there is not caught per user, so it aborts the whole
                        // action to WithErrorHandling.
                        foreach (var user in GetUserProfiles(_control.SelectedUsers).Where(user => user.Value.TwoFactorAuthLocked))
                        {
                            try
                            {
                                Connector.Instance.ApiService_Management.UnlockUser(user.Key.Realm, user.Key.UserName);
                                successes.Add(user.Key.ToString());
                            }
                            catch (Exception ex)
                            {
                                failures.Add(user.Key.ToString(), ex);
                            }
                            finally
                            {
                                progressWindow.Increment(1);
                            }
                        }
                    });

                    // Unlike sending, a run with only successes shows no results window.
                    if (failures.Count > 0)
                    {
                        ShowMessageWindow(selectedUsers.Count, successes.Count, failures.Count, messageWindow => {
                            foreach (var failure in failures)
                                messageWindow.AddMessage(failure.Key, "Error", failure.Value.ToString());
                        });
                    }
                    Reload(true);
                });
            }, ShowError);
        }

        /// <summary>
        /// Mirrors the control's dirty flag onto the page; event args of any other type than
        /// BooleanChangedArgs throw InvalidCastException.
        /// </summary>
        private void ControlOnDirtyChanged(object sender, EventArgs eventArgs)
        {
            Dirty = ((BooleanChangedArgs)eventArgs).Value;
        }

        /// <summary>
        /// Makes one GetUserProfile call per user, in list order; the first exception stops the
        /// whole dictionary build.
        /// </summary>
        private Dictionary<BackgroundUsersConversion.UserAndRealm, UserProfile> GetUserProfiles(List<BackgroundUsersConversion.UserAndRealm> users)
        {
            return users.ToDictionary(user => user, user => Connector.Instance.ApiService_Management.GetUserProfile(user.Realm, user.UserName));
        }

        /// <summary>
        /// Runs each time the page becomes active. When endpoint security is enabled, a non-admin
        /// or a failed admin check throws before any user data is loaded.
        /// </summary>
        protected override void OnSetActive()
        {
            ErrorManager.WithErrorHandling(() => {
                ErrorManager.WithLoadingIndicator(() => {
                    if (BindingConfig.EnableEndpointSecurity)
                    {
                        bool isAlrilixAdmin = false;
                        // Any exception from the admin check is replaced by a generic fatal client
                        // exception; the "Access denied" throw below stays outside this try, so it
                        // is not rewrapped.
                        try
                        {
                            isAlrilixAdmin = new CurrentUserCheck().IsAlrilixAdmin();
                        }
                        catch
                        {
                            throw new WelvaliaFatalClientException("Unable to check permissions.");
                        }

                        if (!isAlrilixAdmin)
                        {
                            throw new WelvaliaFatalClientException("Access denied.");
                        }
                    }

                    if (_willReloadAfterOnApply)
                        _willReloadAfterOnApply = false;
                    else
                        Statistics.SendStatistic("multi_user_active");

                    // Not forced, so only the first activation loads data; later activations keep
                    // the list until an action forces a reload.
                    Reload(false);
                });
            }, ShowError);
        }

        private void Reload(bool force = true)
        {
            // Lets pending window messages run before the progress window and API calls block the
            // UI thread.
            Application.DoEvents();
            if (loaded && !force)
                return;

            // Progress total comes from GetCount while the loop walks _users, so the two counts
            // are expected to match.
            WithProgressWindow(_backgroundUsersConverison.GetCount(), progressWindow => {
                SetWebConsoleLink();
                foreach (var user in _users)
                {
                    var userProfile = Connector.Instance.ApiService_Management.GetUserProfile(user.Realm, user.UserName);
                    _control.AddUser(user, userProfile.TwoFactorAuthLocked, Determine2FaMode(userProfile), userProfile.LastSuccessfulAuthentication, userProfile.UnsuccessfulAttempts);
                    progressWindow.Increment(1);
                }
            });
            // Reached only if no exception escaped, so a failed load leaves loaded false and the
            // next Reload(false) tries again.
            loaded = true;
        }

        /// <summary>
        /// Builds the web console path from the realms shared by all users: all in category A and
        /// realm id 1 gives "users/A/1"; category A with ids 1 and 2 gives "users/A"; mixed
        /// categories give "users" whatever the ids. An empty list leaves the link unset.
        /// </summary>
        private void SetWebConsoleLink()
        {
            if(_users == null || !_users.Any())
                return;

            var user = _users.First();
            bool sameCategory = true;
            bool sameId = true;
            foreach (var otherUser in _users)
            {
                if (otherUser.Realm.Category != user.Realm.Category)
                {
                    sameCategory = false;
                }

                if (otherUser.Realm.Id != user.Realm.Id)
                {
                    sameId = false;
                }
            }

            if (sameCategory)
            {
                // Escaping keeps each value a single path segment, e.g. "a b" becomes "a%20b" and
                // "x/y" becomes "x%2Fy".
                var category = Uri.EscapeDataString(user.Realm.Category);
                if (sameId)
                {
                    var id = Uri.EscapeDataString(user.Realm.Id);
                    _control.SetWebConsoleLink("users/" + category + "/" + id);
                }
                else
                {
                    _control.SetWebConsoleLink("users/" + category);
                }
            }
            else
            {
                _control.SetWebConsoleLink("users");
            }
        }

        /// <summary>
        /// Lists enabled methods in fixed order joined by ", ", e.g. SoftTokens and Sms give
        /// "Mobile OTP, SMS-OTP"; none enabled gives "None".
        /// </summary>
        private static string Determine2FaMode(UserProfile profile)
        {
            var usedTwoFactorAuth = new List<string>();

            if (profile.AuthenticationTypes.SoftTokens)
                usedTwoFactorAuth.Add("Mobile OTP");
            if (profile.AuthenticationTypes.SoftTokensPush)
                usedTwoFactorAuth.Add("Mobile Push");
            if (profile.AuthenticationTypes.Sms)
                usedTwoFactorAuth.Add("SMS-OTP");
            if (profile.AuthenticationTypes.HardTokens)
                usedTwoFactorAuth.Add("Hard Token");

            if (usedTwoFactorAuth.Count == 0)
                return "None";
            else
                return string.Join(", ", usedTwoFactorAuth.ToArray());
        }

        /// <summary>
        /// Saves, then forces a reload so the list shows the new state. The return value reports
        /// whether the page is clean afterwards.
        /// </summary>
        protected override bool OnApply()
        {
            ErrorManager.WithErrorHandling(() => {
                ErrorManager.WithLoadingIndicator(() => {
                    SaveChanges();
                    Reload(true);
                });
            }, ShowError);

            // Set even when saving failed, so the next OnSetActive skips its statistic once.
            _willReloadAfterOnApply = true;
            // Stays false while Dirty is true, e.g. when SaveChanges threw before the control's
            // dirty state was cleared.
            return !Dirty;
        }

        /// <summary>
        /// Saves without reloading and clears the reload flag.
        /// </summary>
        protected override bool OnOK()
        {
            ErrorManager.WithErrorHandling(() => {
                ErrorManager.WithLoadingIndicator(() => {
                    SaveChanges();
                });
            }, ShowError);

            _willReloadAfterOnApply = false;
            return !Dirty;
        }

        /// <summary>
        /// Returns true only when the page ends up clean. A clean page returns true at once;
        /// answering No leaves Dirty true and returns false.
        /// </summary>
        private bool PromptAndChangesSaved(string actionName)
        {
            if (Dirty)
            {
                var result = ParentSheet.ShowDialog(
                    new MessageBoxParameters
                    {
                        Text = "All changes need to be applied before continuing. Do you want to apply these changes now?",
                        Caption = actionName,
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Question,
                        DefaultButton = MessageBoxDefaultButton.Button1,
                    }
                );

                if (result == DialogResult.Yes)
                {
                    // Set only after SaveChanges returns, so an exception handled by
                    // WithErrorHandling leaves it false and the action is cancelled.
                    var success = false;
                    ErrorManager.WithErrorHandling(() => {
                        ErrorManager.WithLoadingIndicator(() => {
                            SaveChanges();
                            success = true;
                        });
                    }, ShowError);

                    if (!success)
                        return false;
                }
            }

            return !Dirty;
        }

        /// <summary>
        /// Applies the three tri-state checkboxes to every selected user. Checked turns a method on
        /// where it is off, Unchecked turns it off where it is on, and any other state leaves it as
        /// is. Each change is its own SetAuthenticationTypes call that sets only that one field.
        /// Hard tokens are never changed here.
        /// </summary>
        private void SaveChanges()
        {
            var smsFailures = new Dictionary<string, Exception>();
            var smsSuccesses = new List<string>();

            var appFailures = new Dictionary<string, Exception>();
            var appSuccesses = new List<string>();

            var appPushFailures = new Dictionary<string, Exception>();
            var appPushSuccesses = new List<string>();

            List<BackgroundUsersConversion.UserAndRealm> users = _control.SelectedUsers;
            WithProgressWindow(users.Count, progressWindow => {
                // Profiles are fetched once up front and compared against, so users already in the
                // wanted state cost no write call.
                foreach (var user in GetUserProfiles(users))
                {
                    if (_control.SmsTokenState == CheckState.Checked && !user.Value.AuthenticationTypes.Sms)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { Sms = true });
                            smsSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            smsFailures.Add(user.Key.ToString(), ex);
                        }
                    }
                    if (_control.SmsTokenState == CheckState.Unchecked && user.Value.AuthenticationTypes.Sms)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { Sms = false });
                            smsSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            smsFailures.Add(user.Key.ToString(), ex);
                        }
                    }

                    if (_control.MobileTokenOTPState == CheckState.Checked && !user.Value.AuthenticationTypes.SoftTokens)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { SoftTokens = true });
                            appSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            appFailures.Add(user.Key.ToString(), ex);
                        }
                    }
                    if (_control.MobileTokenOTPState == CheckState.Unchecked && user.Value.AuthenticationTypes.SoftTokens)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { SoftTokens = false });
                            appSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            appFailures.Add(user.Key.ToString(), ex);
                        }
                    }

                    if (_control.MobileTokenPushState == CheckState.Checked && !user.Value.AuthenticationTypes.SoftTokensPush)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { SoftTokensPush = true });
                            appPushSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            appPushFailures.Add(user.Key.ToString(), ex);
                        }
                    }
                    if (_control.MobileTokenPushState == CheckState.Unchecked && user.Value.AuthenticationTypes.SoftTokensPush)
                    {
                        try
                        {
                            Connector.Instance.ApiService_Management.SetAuthenticationTypes(user.Key.Realm, user.Key.UserName, new AuthenticationTypes_Optional { SoftTokensPush = false });
                            appPushSuccesses.Add(user.Key.ToString());
                        }
                        catch (Exception ex)
                        {
                            appPushFailures.Add(user.Key.ToString(), ex);
                        }
                    }

                    progressWindow.Increment(1);
                }
                // Runs even when some writes failed, because those are caught per user; only an
                // exception from the profile fetch skips it.
                _control.ClearDirty();
            });

            // Results are shown only when at least one write failed; a success-only save is
            // silent.
            if (smsFailures.Count > 0 || appFailures.Count > 0 || appPushFailures.Count > 0)
            {
                // Total assumes three possible changes per user, e.g. 4 users gives 12, though
                // skipped users make successes plus failures smaller.
                ShowMessageWindow(users.Count * 3, smsSuccesses.Count + appSuccesses.Count + appPushSuccesses.Count, smsFailures.Count + appFailures.Count + appPushFailures.Count, messageWindow => {
                    foreach (var failure in smsFailures)
                        messageWindow.AddMessage(failure.Key, "Error", failure.Value.ToString());
                    foreach (var failure in appFailures)
                        messageWindow.AddMessage(failure.Key, "Error", failure.Value.ToString());
                    foreach (var failure in appPushFailures)
                        messageWindow.AddMessage(failure.Key, "Error", failure.Value.ToString());
                });
            }

            // Sent after the summary even if some writes failed, but not when an exception escaped
            // earlier.
            Statistics.SendStatistic("multi_user_save");
        }

        /// <summary>
        /// Uses the page's control as the owner of ErrorManager's progress window.
        /// </summary>
        private void WithProgressWindow(int totalSteps, Action<ProgressWindow> f)
        {
            ErrorManager.WithProgressWindow(_control, totalSteps, f);
        }

        /// <summary>
        /// Shows a modal results window centred on the control and disposes it after it closes.
        /// Counts are set before f adds the per-user messages.
        /// </summary>
        private void ShowMessageWindow(int total, int successes, int failures, Action<MultiUserResultsWindow> f)
        {
            // Converts the control's centre to screen coordinates, e.g. a 400 by 300 control gives
            // local point (200, 150).
            var dialogLoc = _control.PointToScreen(new System.Drawing.Point(_control.Width / 2, _control.Height / 2));
            using (var messageWindow = new MultiUserResultsWindow())
            {
                messageWindow.UpdateResultCounts(total, successes, failures);
                f(messageWindow);
                messageWindow.ShowDialogCenteredAt(dialogLoc);
            }
        }

        /// <summary>
        /// Passed to every WithErrorHandling call as the callback that shows an error text in a
        /// modal OK box on the parent sheet.
        /// </summary>
        private void ShowError(string error)
        {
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
