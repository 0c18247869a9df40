using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Tests.Shared;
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
            ScratchCore.UseScratchProgramData("core-tests");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("CoreTests", false);
            ScratchCore.WriteWebAdminConfig(ManagementJobsTests.Admin, ManagementJobsTests.AdminPassword);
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
