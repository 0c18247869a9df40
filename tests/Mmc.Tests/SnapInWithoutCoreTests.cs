/*
 * Tests the management snap-in with no core answering. Two tests start it through the test host
 * and check the error shown on its root, right after opening and after walking the tree. The third
 * calls its error wrapper with a dialog callback that counts its calls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MmcHost;
using WELVALIA.Management.MMC;
using WELVALIA.Services.Interfaces.Exceptions;
using Xunit;

namespace Mmc.Tests
{
    /// <summary>
    /// The snap-in with no core listening on the configured port (the tests' core runs only
    /// while the "core" tests do).
    /// </summary>
    public class SnapInWithoutCoreTests
    {
        public SnapInWithoutCoreTests()
        {
            Display.Ensure();
        }

        [Fact]
        public void ShowsTheConnectionErrorOnTheRootAndClearsTheTree()
        {
            var host = new Host(new StringWriter());
            var snapIn = host.Start();
            // After the failed connection the walk finds no children under the root, and the root
            // shows the snap-in's message prefixed by "error: ".
            host.Walk(snapIn.RootNode);

            Assert.Equal(ManagementSnapIn.States.HasError, snapIn.State);
            Assert.Contains("Could not connect", snapIn.ErrorMessage);
            Assert.Empty(snapIn.RootNode.Children);
            Assert.Equal("error: " + snapIn.ErrorMessage, Host.State(host.Root));
        }

        [Fact]
        public void ShowsTheConnectionErrorOnTheRootAsItOpens()
        {
            var host = new Host(new StringWriter());
            var snapIn = host.Start();

            Assert.Equal(ManagementSnapIn.States.HasError, snapIn.State);
            Assert.Equal("error: " + snapIn.ErrorMessage, Host.State(host.Root));
        }

        [Fact]
        public void AFatalErrorInAWindowOnlyShowsItsDialog()
        {
            var snapIn = new ManagementSnapIn();
            var dialogs = 0;
            Func<Microsoft.ManagementConsole.Advanced.MessageBoxParameters, DialogResult> dialog = p => { dialogs++; return DialogResult.OK; };

            // With produceRestartExceptions false, the fatal exception only shows its dialog: the
            // count goes to 1 and the state stays StartingUp.
            snapIn.WithErrorHandling(() => throw new WelvaliaFatalClientException("lost"), dialog, produceRestartExceptions: false);
            Assert.Equal(1, dialogs);
            Assert.Equal(ManagementSnapIn.States.StartingUp, snapIn.State);

            // With that argument left at its default, the same exception shows no dialog, so the
            // count stays at 1, and the snap-in moves to HasError carrying the exception's
            // message.
            snapIn.WithErrorHandling(() => throw new WelvaliaFatalClientException("lost"), dialog);
            Assert.Equal(1, dialogs);
            Assert.Equal(ManagementSnapIn.States.HasError, snapIn.State);
            Assert.Equal("lost", snapIn.ErrorMessage);
        }
    }
}
