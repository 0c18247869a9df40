/*
 * Drives the credential provider's proxy service through its named pipes, one fresh service per
 * test, with the service's offline cache file deleted before and after each test. Send wraps a
 * PipeClient round trip and hands back the reply dictionary, or null when none came. LoginRequest
 * packs a method name and its name/value parameter pairs into the data_json string. SeedCache
 * writes the offline cache directly, so the offline logon test needs no core. The one test that
 * runs the core swaps the program's data paths to a scratch folder and puts them back in its
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using WELVALIA.Constants;
using WELVALIA.Core.WindowsService;
using WELVALIA.CredentialProvider.NamedPipeProxyService;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Pipes;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using Xunit;
using MessageType = WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs.MessageType;

namespace CredentialProvider.Tests
{
    /// <summary>
    /// The proxy service as the program starts it, spoken to over its real pipes with 016's own
    /// PipeClient. No core runs but in the one test that starts it (app.config points the service at
    /// the core's test port), so the other logons go through the offline cache. The cache file is
    /// the service's own, removed before and after.
    /// </summary>
    public class NamedPipeProxyServiceTests : IDisposable
    {
        /// <summary>
        /// The system pipe takes ordinary logon requests; the public pipe is expected to answer no
        /// logon that is not run-as, and to start the run-as exchange.
        /// </summary>
        private const string SystemPipe = "ESETSECAUTH_CP";
        private const string PublicPipe = "ESETSECAUTH_CP2";
        private const string Computer = "TESTPC";
        private const string UserName = "alice";
        /// <summary>
        /// SeedCache hashes the OTPs with this value and LoginRequest sends it as sid, so both use
        /// the same value.
        /// </summary>
        private const string Sid = "S-1-5-21-1-2-3-1001";
        private const string Password = "secret";
        private const string DomainGuid = "6f1c9a52-3b1d-4e0a-9c7e-2a4b5c6d7e8f";

        /// <summary>
        /// Id is Sid without its last part and Name is the computer name; SeedCache stores it as
        /// the known realm and builds the user key from it.
        /// </summary>
        private static readonly UserRealm_WithAutoRegParams Realm = new UserRealm_WithAutoRegParams
        {
            Type = "auth", Id = "S-1-5-21-1-2-3", Name = Computer, Category = "windows_computer", IsVerified = true
        };

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service.
        /// </summary>
        private readonly CpProxyService service = new CpProxyService();
        /// <summary>
        /// Set only once Start returns, so Dispose stops only a service that was started.
        /// </summary>
        private bool started;

        public NamedPipeProxyServiceTests()
        {
            // File.Delete does nothing for a missing file, so a first run with no cache passes
            // this step.
            DeleteCache();
        }

        public void Dispose()
        {
            if (started)
                service.Stop();
            DeleteCache();
        }

        [Fact]
        public void IsCoreOnline_WithoutCore_AnswersOffline()
        {
            Start();

            var reply = Send(SystemPipe, IsCoreOnline);

            Assert.Equal((byte)MessageType.IsCoreOnline, reply["MessageType"]);
            // Flags come back as bytes, 0 for offline and 1 for online.
            Assert.Equal((byte)0, reply["core_online"]);
            Assert.Equal("", reply["warning_message"]);
        }

        [Fact]
        public void WithTheCore_AnswersOnline_LetsADomainUserWithout2FaIn_AndAnswersOfflineOnceTheCoreStops()
        {
            // The DC locator stand-in gives the realm of alice's domain. The core's objects are one
            // per process and can't start again once stopped, hence the one test with the core.
            Environment.SetEnvironmentVariable("NETAPI32_DOMAINS", "EXAMPLE=example.local=" + DomainGuid);
            // The fields' own values, to put back once the test is done.
            var programData = typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string) && !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
            // The finally block reads LocalDataFolderLocation as the scratch folder to delete
            // before putting the saved field values back.
            ScratchCore.UseScratchProgramData("cp-tests");
            try
            {
                WelvaliaLoggingConfiguration.ConfigureServiceLogging("CpTests", false);
                ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
                var core = new WelvaliaCoreService();
                // The inner try/finally stops the core even when an assertion fails, so the proxy
                // can then be checked offline.
                core.Start();
                try
                {
                    Start();
                    Assert.Equal((byte)1, Send(SystemPipe, IsCoreOnline)["core_online"]);

                    // The core registers alice in the domain's realm at her first logon; an
                    // unactivated core enables no 2FA method, so she is let in.
                    var logon = LoginRequest("StartTwoFactorAuthentication");
                    // EXAMPLE is the first field of the NETAPI32_DOMAINS entry set above.
                    logon["domain_or_computer"] = "EXAMPLE";
                    logon["is_domain_user"] = true;
                    var start = Send(SystemPipe, logon);
                    // The second argument shows the service's error text when the assertion fails.
                    Assert.False(start.ContainsKey("error_message"), start.ContainsKey("error_message") ? (string)start["error_message"] : null);
                    Assert.Equal("true", JObject.Parse((string)start["session_data"])["authenticated"]);
                }
                finally
                {
                    // Stopped here so the next check sees the proxy fall back to offline with the
                    // core gone.
                    core.Stop();
                }
                Assert.Equal((byte)0, Send(SystemPipe, IsCoreOnline)["core_online"]);
            }
            finally
            {
                // Read before the restore, because afterwards the field holds the original path
                // again.
                var scratch = WELVALIAConstants.LocalDataFolderLocation;
                foreach (var field in programData)
                    field.Key.SetValue(null, field.Value);
                // An IOException, such as a file still in use, leaves the scratch folder in place
                // without failing the test.
                try { Directory.Delete(scratch, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void OfflineLogon_OffersCachedTypes_AndAcceptsEachCachedOtpOnce()
        {
            SeedCache("111111", "222222", "333333");
            Start();

            var start = Send(SystemPipe, LoginRequest("StartTwoFactorAuthentication"));
            Assert.False(start.ContainsKey("error_message"), start.ContainsKey("error_message") ? (string)start["error_message"] : null);
            // SoftTokens comes from the cached AllTwoFaTypes set by SeedCache.
            Assert.True((bool)JObject.Parse((string)start["data_json"])["SuccessfulTwoFaTypes"]["SoftTokens"]);

            // "222 222" passes, so the space is accepted; the same code is refused right after.
            Assert.True(Authenticated(Send(SystemPipe, LoginRequest("Authenticate", "otp", "222 222"))));
            Assert.False(Authenticated(Send(SystemPipe, LoginRequest("Authenticate", "otp", "222222"))));
            // The earlier 111111 is expected to be refused once 222222 was used, while 333333
            // after it still passes.
            Assert.False(Authenticated(Send(SystemPipe, LoginRequest("Authenticate", "otp", "111111"))));
            Assert.False(Authenticated(Send(SystemPipe, LoginRequest("Authenticate", "otp", "999999"))));
            Assert.True(Authenticated(Send(SystemPipe, LoginRequest("Authenticate", "otp", "333333"))));
        }

        [Fact]
        public void PublicPipe_RefusesLogonsThatAreNotRunAs()
        {
            Start();

            // Send returns null when no reply arrives within its wait.
            Assert.Null(Send(PublicPipe, LoginRequest("StartTwoFactorAuthentication")));
        }

        [Fact]
        public void InitializeRunAs_AsksTheRunAsPipeForThePassword()
        {
            Start();
            // The service is expected to connect to this pipe, whose name ends in the run_as_id
            // sent below; it allows one instance.
            using (var runAsPipe = new NamedPipeServerStream("ESETSECAUTH_test1", PipeDirection.InOut, 1))
            {
                // Waiting begins before the request goes out, so the service's connection cannot
                // come before the listener exists.
                var connected = runAsPipe.BeginWaitForConnection(null, null);

                var reply = Send(PublicPipe, new Dictionary<string, object>
                {
                    { "MessageType", MessageType.InitializeRunAs },
                    { "is_run_as", true },
                    { "run_as_id", "test1" },
                    { "username", UserName },
                    { "is_domain_user", false },
                    { "domain_or_computer", Computer },
                });
                Assert.Equal((byte)1, reply["run_as_waiting"]);

                // Bounds the wait at ten seconds so a service that never connects fails the test
                // instead of hanging it.
                Assert.True(connected.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
                runAsPipe.EndWaitForConnection(connected);
                Assert.Matches("^GETPWD[0-9a-f]{32}$", new StreamReader(runAsPipe).ReadLine());

                var writer = new StreamWriter(runAsPipe);
                // The reply is base64 of the UTF-16 bytes of "RAPWD" plus the password, ending in
                // a newline; Flush pushes it out of the StreamWriter's buffer before the pipe is
                // disposed.
                writer.Write(Convert.ToBase64String(Encoding.Unicode.GetBytes("RAPWD" + Password)) + "\n");
                writer.Flush();
            }
        }

        private void Start()
        {
            service.Start();
            started = true;
        }

        /// <summary>
        /// What an earlier online logon leaves in the cache: the offline mode that uses cached OTPs,
        /// the machine settings, the user's realm and types, and the hashes of the next OTPs.
        /// </summary>
        private static void SeedCache(params string[] otps)
        {
            // Each cache write below goes through an EncryptionFacade built with
            // DummyImpersonation.
            var cache = new OfflineOtpCache(new EncryptionFacade(c => new DummyImpersonation(c)), true, true);
            // OfflineMode Cache is the setting under which the service checks cached OTP hashes.
            cache.SetGlobalConfig(new LocalLoginSettings
            {
                SafeModeEnabled = false, ScreenLockEnabled = true, UACEnabled = true, OfflineMode = OfflineOTPMode.Cache,
                AllowWithNotPossibleCredentials = false, OfflineOtpsCountSetting = 20,
            }, CredentialProviderType.Local);
            cache.SetMachineConfig(new ComponentSettings { Enabled = true, AllowNon2FaUsers = false }, CredentialProviderType.Local);
            cache.SetKnownRealm(Computer, false, Realm);

            var user = new UserAndRealm { UserName = UserName, Realm = Realm }.ToUserKey();
            var impersonation = new ImpersonationParams(Computer, Secure(Password));
            // Two updates: the first stores the user's cached types, the second the OTP hashes,
            // each computed from one OTP with Sid.
            cache.UpdateUser(user, new CachedAuthenticationTypes { TwoFactorAuthEnabled = true, AllTwoFaTypes = new AuthenticationTypes { SoftTokens = true } }, impersonation);
            var hashMaker = new OtpHashMaker();
            cache.UpdateUser(user, new OfflineOtpHashes { Soft = otps.Select(otp => hashMaker.Compute(otp, Sid)).ToList() }, null, null, impersonation);
        }

        /// <summary>
        /// A new dictionary on each read, so no request shares state with another.
        /// </summary>
        private static Dictionary<string, object> IsCoreOnline => new Dictionary<string, object>
        {
            { "MessageType", MessageType.IsCoreOnline },
            { "cp_type", CredentialProviderType.Local },
        };

        /// <summary>
        /// Arguments come in name/value pairs, e.g. ("otp", "222 222") gives
        /// [{"name":"otp","value":"222 222"}]; an odd count throws at i + 1.
        /// </summary>
        private static Dictionary<string, object> LoginRequest(string method, params string[] parameterNamesAndValues)
        {
            var parameters = new JArray();
            for (int i = 0; i < parameterNamesAndValues.Length; i += 2)
                parameters.Add(new JObject { ["name"] = parameterNamesAndValues[i], ["value"] = parameterNamesAndValues[i + 1] });

            return new Dictionary<string, object>
            {
                { "MessageType", MessageType.LoginScreenRequest },
                { "cp_type", CredentialProviderType.Local },
                { "cp_usage_scenario", CredentialProviderUsageScenario.Standard },
                { "username", UserName },
                { "domain_or_computer", Computer },
                { "is_domain_user", false },
                { "password", Password },
                { "sid", Sid },
                { "ip", null },
                { "session_data", "{}" },
                { "data_json", new JObject { ["method"] = method, ["parameters"] = parameters }.ToString() },
            };
        }

        /// <summary>
        /// Fails on any error_message first, then reads Authenticated from the JSON in data_json.
        /// </summary>
        private static bool Authenticated(IDictionary<string, object> reply)
        {
            Assert.False(reply.ContainsKey("error_message"), reply.ContainsKey("error_message") ? (string)reply["error_message"] : null);
            return (bool)JObject.Parse((string)reply["data_json"])["Authenticated"];
        }

        private static IDictionary<string, object> Send(string pipeName, IDictionary<string, object> request)
        {
            IDictionary<string, object> reply = null;
            // The callback stores the reply and returns null.
            new PipeClient(pipeName, message => { reply = message; return null; }).Start(request, 5000);
            return reply;
        }

        private static SecureString Secure(string text)
        {
            // Filled one char at a time.
            var secure = new SecureString();
            foreach (var c in text)
                secure.AppendChar(c);
            return secure;
        }

        private static void DeleteCache()
        {
            File.Delete(WELVALIAConstants.OfflineOtpCacheFileLocation);
            // A ".tmp" file beside the cache is deleted as well.
            File.Delete(WELVALIAConstants.OfflineOtpCacheFileLocation + ".tmp");
        }
    }
}
