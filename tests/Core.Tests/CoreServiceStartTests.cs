using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using WELVALIA.Constants;
using WELVALIA.Core.WindowsService;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using Xunit;

namespace Core.Tests
{
    [Collection("Running core")]
    public class CoreServiceStartTests
    {
        /// <summary>
        /// Points every program-data path at a scratch folder (Mono fixes the common application
        /// data folder at /usr/share).
        /// </summary>
        internal static string UseScratchProgramData()
        {
            var scratch = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            var programData = WELVALIAConstants.LocalDataFolderLocation;
            foreach (var field in typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && !f.IsLiteral))
            {
                var value = (string)field.GetValue(null);
                if (value != null && value.StartsWith(programData))
                    field.SetValue(null, scratch + value.Substring(programData.Length));
            }
            Directory.CreateDirectory(scratch);
            return scratch;
        }

        /// <summary>
        /// The web-console admin as the installer writes it: the salted hash and the salt, encrypted.
        /// </summary>
        internal static void WriteWebAdminConfig(string user, string password)
        {
            var salt = CryptoHelper.generateSalt();
            var config = new AppConfig(WELVALIAConstants.WebAdminConfigFile);
            config.Set("WebConsoleUser", user);
            config.Set("WebConsolePassword", CryptoHelper.EncryptStringToStringWithIV_Aes(CryptoHelper.HashDataWithoutSalt(password + ".ALRILIX." + salt)));
            config.Set("WebConsolePasswordSalt", CryptoHelper.EncryptStringToStringWithIV_Aes(salt));
            config.Save();
        }

        private readonly RunningCore _core;

        public CoreServiceStartTests(RunningCore core)
        {
            _core = core;
        }

        [Fact]
        public void StartsAndAnswersDiscover()
        {
            string response;
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                response = client.UploadString("http://localhost:18102/Discover", "{\"componentType\":null,\"clientComponentVersion\":null,\"clientComponentCompatibility\":null}");
            }
            var version = typeof(WELVALIA.Core.Remoted.DiscoveryService).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            Assert.Contains("\"ServerVersion\":\"" + version + "\"", response);
            // The configured admin was taken over at the start, so its one-time values are gone.
            Assert.Equal("", new AppConfig(WELVALIAConstants.WebAdminConfigFile).GetOrNull("WebConsoleUser"));
        }
    }

    /// <summary>
    /// The program's kernel lives once per process, so the tests that need the running core share
    /// one start; stopping it when they are done must go cleanly.
    /// </summary>
    public class RunningCore : IDisposable
    {
        private readonly WelvaliaCoreService _service = new WelvaliaCoreService();

        public RunningCore()
        {
            CoreServiceStartTests.UseScratchProgramData();
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("CoreTests", false);
            CoreServiceStartTests.WriteWebAdminConfig(ManagementJobsTests.Admin, ManagementJobsTests.AdminPassword);
            _service.Start();
        }

        public void Dispose()
        {
            _service.Stop();
        }
    }

    [CollectionDefinition("Running core")]
    public class RunningCoreCollection : ICollectionFixture<RunningCore>
    {
    }
}
