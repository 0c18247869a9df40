using System;
using System.Diagnostics;
using System.IO;
using Tests.Shared;
using WELVALIA.Core.WindowsService;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mmc.Tests
{
    /// <summary>
    /// The X display the snap-in's WinForms parts need: an Xvfb of the tests' own when none is
    /// set, which ends with the tests' connection to it.
    /// </summary>
    public static class Display
    {
        private static Process _xvfb;

        public static void Ensure()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // Xvfb picks a free display and writes its number once it accepts connections.
            _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -terminate") { UseShellExecute = false, RedirectStandardOutput = true });
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => _xvfb.Kill();
            Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
            // WinForms opens its connection now and keeps it while the tests run; Xvfb ends
            // (-terminate) when the last connection closes.
            System.Windows.Forms.Screen.PrimaryScreen.ToString();
        }
    }

    /// <summary>
    /// The core on localhost (app.config), started with its program data in a scratch folder.
    /// </summary>
    public sealed class Core : IDisposable
    {
        private readonly WelvaliaCoreService _core;

        public Core()
        {
            Display.Ensure();
            ScratchCore.UseScratchProgramData("mmc-tests");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("MmcTests", true);
            ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core = new WelvaliaCoreService();
            _core.Start();
        }

        public void Dispose()
        {
            _core.Stop();
        }
    }

    /// <summary>
    /// The tests share the snap-in's static connection settings, so they run one at a time.
    /// </summary>
    [CollectionDefinition("core")]
    public class CoreCollection : ICollectionFixture<Core>
    {
    }
}
