using System.Net;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The credential provider's offline sync as it calls the running core (auth/v2, endpoint
    /// security off, nothing activated).
    /// </summary>
    [Collection("Running core")]
    public class OfflineSyncTests
    {
        private const string BaseAddress = "http://localhost:18102/";

        private static readonly CoreApi Core = new CoreApi(BaseAddress);

        /// <summary>
        /// An automatic sync is the login the user made offline, done later: its OTP is checked
        /// (here the licence check refuses it first), and a refused one gets no offline OTP hashes
        /// and no recovery key.
        /// </summary>
        [Fact]
        public void AnAutomaticSyncWithAWrongOtpGetsNoOfflineData()
        {
            var realm = new { Type = "auth", Id = "offline-sync" };
            Core.Post("manage/v2/CreateRealm", new { realm = new { Type = "auth", Id = "offline-sync", Name = "offline-sync", Category = "custom" } });
            Core.Post("manage/v2/CreateUser", new { realm, username = "alice", phone = "+420603123456", email = "alice@example.com", displayname = "Alice" });
            Core.Post("auth/v2/RegisterComponent", new { componentType = "windows_login", callerName = "alice", machineName = "PC-1", componentState = new { Version = "1.0.0" }, componentStartup = true });

            JToken answer;
            var status = Core.Post("auth/v2/AuthenticateAndSync", new
            {
                lastUsedOfflineOtps = (object)null, mrkUsedOffline = (bool?)null, realm, username = "alice", otp = "000000", offlineOtpsHashSalt = "S-1-5-21-1-1105",
                callerName = "alice", machineName = "PC-1", componentType = "windows_login", isAutoSync = true, generateSelfEnrollmentKey = false,
                componentCompatibility = 0, offlineFido = (object)null
            }, out answer);

            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("LicenseDisabled", (string)answer["ErrorType"]);
            Assert.Null(answer["OfflineOtpHashes"]);
            Assert.Null(answer["MasterRecoveryKey"]);
        }
    }
}
