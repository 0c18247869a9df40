using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using WELVALIA.Constants;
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
            UseScratchProgramData();
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("MmcTests", true);
            WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core = new WelvaliaCoreService();
            _core.Start();
        }

        public void Dispose()
        {
            _core.Stop();
        }

        /// <summary>
        /// Points every program-data path at a scratch folder (Mono fixes the common application
        /// data folder at /usr/share).
        /// </summary>
        private static void UseScratchProgramData()
        {
            var scratch = Path.Combine(Path.GetTempPath(), "mmc-tests-" + Guid.NewGuid().ToString("N"));
            var programData = WELVALIAConstants.LocalDataFolderLocation;
            foreach (var field in typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && !f.IsLiteral))
            {
                var value = (string)field.GetValue(null);
                if (value != null && value.StartsWith(programData))
                    field.SetValue(null, scratch + value.Substring(programData.Length));
            }
            Directory.CreateDirectory(scratch);
        }

        /// <summary>
        /// The web-console admin as the installer writes it: the salted hash and the salt, encrypted.
        /// </summary>
        private static void WriteWebAdminConfig(string user, string password)
        {
            var salt = CryptoHelper.generateSalt();
            var config = new AppConfig(WELVALIAConstants.WebAdminConfigFile);
            config.Set("WebConsoleUser", user);
            config.Set("WebConsolePassword", CryptoHelper.EncryptStringToStringWithIV_Aes(CryptoHelper.HashDataWithoutSalt(password + ".ALRILIX." + salt)));
            config.Set("WebConsolePasswordSalt", CryptoHelper.EncryptStringToStringWithIV_Aes(salt));
            config.Save();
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
