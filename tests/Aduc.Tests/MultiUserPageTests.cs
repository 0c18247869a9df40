/*
 * Exercises the page the host opens when two users are selected. The tests report its rows, set
 * method boxes, apply, click buttons and close. Then they check both the text the host wrote and
 * the users stored in the core. Each test gets a new host and writer. The constructor resets both
 * users' methods and lock state, so no test depends on what an earlier one changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AducHost;
using Microsoft.ManagementConsole;
using WELVALIA.Core.Users.Security;
using WELVALIA.Management.ADUC.MultiUser;
using WELVALIA.Management.ADUC.Tools;
using Xunit;

namespace Aduc.Tests
{
    [Collection("aduc")]
    public class MultiUserPageTests : IDisposable
    {
        /// <summary>
        /// The host writes everything it reports here: rows, dialogs and results windows. The tests
        /// search this text or take slices of it.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private readonly Host _host;
        /// <summary>
        /// The paths are in the order alice, then bob. The page lists them in that order, so row 0
        /// is alice.
        /// </summary>
        private readonly string[] _users;

        /// <summary>
        /// Alice and Bob as ADUC selects them, registered by the extension; then given push (and
        /// Alice SMS) and Bob locked, as they could be from an activated subscription.
        /// </summary>
        public MultiUserPageTests(Domain domain)
        {
            _host = new Host(_output);
            _users = new[] { domain.UserPath("Alice Example"), domain.UserPath("Bob Example") };
            // The conversion registers both users with the core, so the Core.Change calls below
            // can find them.
            new BackgroundUsersConversion(new List<string>(_users)).GetUsersWithPossibleWaiting();
            // The users are changed through the core's storage because the unactivated core
            // refuses to enable a method through its API.
            Core.Change("alice", u => { u.EnabledCredentials = new EnabledCredentials(true, false, false, true, false); u.TwoFaLocked = false; });
            Core.Change("bob", u => { u.EnabledCredentials = new EnabledCredentials(false, false, false, true, false); u.TwoFaLocked = true; });
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        [Fact]
        public void ShowsTheUsersSwitchesPushOffAndUnlocks()
        {
            var sheet = _host.Open(_users);
            Assert.IsType<MultiUserPropertyPage>(sheet.Pages[0]);
            _host.Report(sheet);
            _host.SetBox(sheet, "Mobile Push", CheckState.Unchecked);
            // HostApply returns true when applying succeeds. Unchecking Mobile Push takes push
            // away from both checked users.
            Assert.True(sheet.HostApply());
            // Only the text written by this report is kept, so the checks below see the state
            // after the apply and not the first report.
            var afterApply = Reported(sheet);
            // The report taken right after this click shows bob unlocked; no apply is needed in
            // between.
            _host.Click(sheet, "Unlock Account");
            var afterUnlock = Reported(sheet);
            _host.Close(sheet);

            var text = _output.ToString();
            Assert.Contains("[x] alice (example.com) | No | Mobile Push, SMS-OTP | Never | 0", text);
            Assert.Contains("[x] bob (example.com) | Yes | Mobile Push | Never | 0", text);
            Assert.Contains("[x] alice (example.com) | No | SMS-OTP", afterApply);
            Assert.Contains("[x] bob (example.com) | Yes | None", afterApply);
            Assert.Contains("[x] bob (example.com) | No | None", afterUnlock);
            // The stored users must match what the page showed: neither has push, alice still has
            // SMS, and bob is unlocked.
            Assert.False(Core.User("alice").EnabledCredentials.SoftTokensPush || Core.User("bob").EnabledCredentials.SoftTokensPush);
            Assert.True(Core.User("alice").EnabledCredentials.SmsOtps);
            Assert.False(Core.User("bob").TwoFaLocked);
        }

        /// <summary>
        /// Only the checked rows are acted on.
        /// </summary>
        [Fact]
        public void LeavesOutAnUncheckedUser()
        {
            var sheet = _host.Open(_users);
            ((ListView)sheet.Pages[0].Control.Controls[0]).Items[0].Checked = false;
            _host.SetBox(sheet, "Mobile Push", CheckState.Unchecked);
            sheet.HostApply();
            _host.Close(sheet);

            // Row 0 (alice) was unchecked, so she keeps push and only bob loses it.
            Assert.True(Core.User("alice").EnabledCredentials.SoftTokensPush);
            Assert.False(Core.User("bob").EnabledCredentials.SoftTokensPush);
        }

        /// <summary>
        /// The unactivated core refuses to enable a method: the results window lists each user's
        /// refusal and nothing changes.
        /// </summary>
        [Fact]
        public void EnablingIsRefusedWithoutAnActivatedSubscription()
        {
            var sheet = _host.Open(_users);
            // Neither user has Mobile OTP, so checking the box asks the core to enable it for
            // both.
            _host.SetBox(sheet, "Mobile OTP", CheckState.Checked);
            sheet.HostApply();
            _host.Close(sheet);

            var text = _output.ToString();
            // Each of the two users has one failure, and both failures are the licence refusal.
            Assert.Contains("[results] Total: 6    Succeeded: 0    Failed: 2", text);
            Assert.Contains("alice (example.com) | Error | WELVALIA.Services.Interfaces.Exceptions.WelvaliaLicenseDisabledException", text);
            Assert.False(Core.User("alice").EnabledCredentials.SoftTokens || Core.User("bob").EnabledCredentials.SoftTokens);
        }

        /// <summary>
        /// Pending changes are applied (the admin answers Yes) before the application is sent;
        /// sending is refused by the unactivated core and each refusal is listed.
        /// </summary>
        [Fact]
        public void SendApplicationAppliesPendingChangesFirst()
        {
            var sheet = _host.Open(_users);
            _host.SetBox(sheet, "Mobile Push", CheckState.Unchecked);
            // The click finds the unapplied push change and asks for it to be applied first. The
            // host answers Yes, so push is removed before anything is sent.
            _host.Click(sheet, "Send Application");
            _host.Close(sheet);

            var text = _output.ToString();
            Assert.Contains("[dialog] Send Application: All changes need to be applied before continuing.", text);
            Assert.False(Core.User("alice").EnabledCredentials.SoftTokensPush || Core.User("bob").EnabledCredentials.SoftTokensPush);
            // Each user's send is refused, so there are two failures.
            Assert.Contains("[results] Total: 2    Succeeded: 0    Failed: 2", text);
        }

        /// <summary>
        /// Returns only what one Report call adds. It does this by noting the writer's length
        /// before the call and cutting the text from that point.
        /// </summary>
        private string Reported(PropertySheet sheet)
        {
            var start = _output.ToString().Length;
            _host.Report(sheet);
            return _output.ToString().Substring(start);
        }
    }
}
