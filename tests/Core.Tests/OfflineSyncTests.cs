using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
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

        private static HttpStatusCode Post(string path, object request, out JObject answer)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    var text = client.UploadString(BaseAddress + path, JObject.FromObject(request).ToString());
                    answer = text.StartsWith("{") ? JObject.Parse(text) : null;
                    return HttpStatusCode.OK;
                }
                catch (WebException e) when (e.Response != null)
                {
                    using (var response = (HttpWebResponse)e.Response)
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        answer = JObject.Parse(reader.ReadToEnd());
                        return response.StatusCode;
                    }
                }
            }
        }

        private static void Post(string path, object request)
        {
            JObject answer;
            Assert.Equal(HttpStatusCode.OK, Post(path, request, out answer));
        }

        /// <summary>
        /// An automatic sync is the login the user made offline, done later: its OTP is checked
        /// (here the licence check refuses it first), and a refused one gets no offline OTP hashes
        /// and no recovery key.
        /// </summary>
        [Fact]
        public void AnAutomaticSyncWithAWrongOtpGetsNoOfflineData()
        {
            var realm = new { Type = "auth", Id = "offline-sync" };
            Post("manage/v2/CreateRealm", new { realm = new { Type = "auth", Id = "offline-sync", Name = "offline-sync", Category = "custom" } });
            Post("manage/v2/CreateUser", new { realm, username = "alice", phone = "+420603123456", email = "alice@example.com", displayname = "Alice" });
            Post("auth/v2/RegisterComponent", new { componentType = "windows_login", callerName = "alice", machineName = "PC-1", componentState = new { Version = "1.0.0" }, componentStartup = true });

            JObject answer;
            var status = Post("auth/v2/AuthenticateAndSync", new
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
