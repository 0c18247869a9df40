using System;
using System.Linq;
using System.Net;
using System.Threading;
using Core.Fido;
using Fido2NetLib;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.WindowsService;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Realms;
using Xunit;

namespace Fido.Tests
{
    /// <summary>
    /// Security keys with the core started the way the program starts it (scratch program data,
    /// nothing activated), the web console's component given a FIDO origin, and a software key.
    /// </summary>
    public class FidoTests : IClassFixture<FidoTests.RunningCore>
    {
        private const string BaseAddress = "http://localhost:18142/";
        private static readonly CoreApi Core = new CoreApi(BaseAddress);
        private const string Origin = "https://fido.example.test";
        private static readonly UserRealm Realm = new UserRealm { Type = "auth", Id = "fido" };

        /// <summary>
        /// A key answers the creation options; answers with another challenge or from another
        /// origin are refused (each uses up its options), the right one is stored.
        /// </summary>
        [Fact]
        public void AKeyIsRegisteredThroughTheManagementApi_NotWithAWrongChallengeOrOrigin()
        {
            CreateUser("alice");
            var key = new SoftwareKey();

            var wrongChallenge = key.MakeCredential(CredentialOptions("alice"), Origin, challenge: new byte[16]);
            Assert.NotEqual(HttpStatusCode.OK, Core.Post("manage/v2/MakeCredential", new { realm = Realm, username = "alice", attestationResponse = wrongChallenge }, out _));
            var wrongOrigin = key.MakeCredential(CredentialOptions("alice"), "https://other.example.test");
            Assert.NotEqual(HttpStatusCode.OK, Core.Post("manage/v2/MakeCredential", new { realm = Realm, username = "alice", attestationResponse = wrongOrigin }, out _));
            Core.Post("manage/v2/MakeCredential", new { realm = Realm, username = "alice", attestationResponse = key.MakeCredential(CredentialOptions("alice"), Origin) });

            var stored = User("alice").Credentials.FIDO.Value.Credentials.Single();
            Assert.Equal(key.CredentialId, stored.Descriptor.Id);
            Assert.Equal(Origin, stored.Origin);
        }

        /// <summary>
        /// The unactivated core refuses the sign-in; behind that check the FIDO module the core
        /// loads checks the key's answers to its own sign-in options.
        /// </summary>
        [Fact]
        public void MakeAssertionWaitsForTheSubscription_AndBehindItTheKeysSignatureIsChecked()
        {
            var key = Register("bob");
            JToken refusal;
            Assert.Equal(HttpStatusCode.BadRequest, Core.Post("auth/v2/MakeAssertion", new { realm = Realm, username = "bob", clientResponse = "{}", callerName = (string)null, machineName = (string)null, componentType = "webconsole", generateSelfEnrollmentKey = false }, out refusal));
            Assert.Equal("LicenseDisabled", (string)refusal["ErrorType"]);

            // As on the core's service threads: no synchronization context for the module's
            // blocking waits on its async checks.
            SynchronizationContext.SetSynchronizationContext(null);
            var fido = new FidoManagement(NinjectKernel.Get<IStorageProvider>(), NinjectKernel.Get<IComponentSettingsService>(), BaseAddress, "localhost", null);
            var user = User("bob");
            var spoilt = key.GetAssertion(fido.AssertionOptions(user, "webconsole", "alrilixWebConsole"), Origin, spoilSignature: true);
            var failure = Assert.Throws<AggregateException>(() => fido.MakeAssertion(user, spoilt, null));
            Assert.IsType<Fido2VerificationException>(failure.InnerException);
            var right = key.GetAssertion(fido.AssertionOptions(user, "webconsole", "alrilixWebConsole"), Origin);
            Assert.True(fido.MakeAssertion(user, right, null).AuthResult.Authenticated);
        }

        /// <summary>
        /// Another user's key answers the user's sign-in options: a failed sign-in, not an error.
        /// </summary>
        [Fact]
        public void AnotherUsersKeyFailsTheSignIn()
        {
            Register("dave");
            var erinsKey = Register("erin");
            SynchronizationContext.SetSynchronizationContext(null);
            var fido = new FidoManagement(NinjectKernel.Get<IStorageProvider>(), NinjectKernel.Get<IComponentSettingsService>(), BaseAddress, "localhost", null);
            var user = User("dave");
            var answer = erinsKey.GetAssertion(fido.AssertionOptions(user, "webconsole", "alrilixWebConsole"), Origin);
            Assert.False(fido.MakeAssertion(user, answer, null).AuthResult.Authenticated);
        }

        [Fact]
        public void TheCredentialProviderServiceHasItsFidoModule()
        {
            Assert.True(new FidoProxyCP().IsFidoAvailable());
        }

        /// <summary>
        /// The user, its creation options from the management API, a key made from them and stored
        /// by MakeCredential.
        /// </summary>
        private static SoftwareKey Register(string username)
        {
            CreateUser(username);
            var key = new SoftwareKey();
            Core.Post("manage/v2/MakeCredential", new { realm = Realm, username, attestationResponse = key.MakeCredential(CredentialOptions(username), Origin) });
            return key;
        }

        private static void CreateUser(string username)
        {
            Core.Post("manage/v2/CreateUser", new { realm = Realm, username, phone = "+420603123456", email = username + "@example.com", displayname = username });
        }

        private static string CredentialOptions(string username)
        {
            return (string)Core.Post("manage/v2/MakeCredentialOptions", new { realm = Realm, username, displayName = username });
        }

        private static WELVALIAUser User(string username)
        {
            return NinjectKernel.Get<IStorageProvider>().Get().userStorage.GetUser(RealmUtils.ExtractRealmKey(Realm), username).Value;
        }

        /// <summary>
        /// The core, its realm for the tests, and the web console component's FIDO origin.
        /// </summary>
        public class RunningCore : IDisposable
        {
            private readonly WelvaliaCoreService _service = new WelvaliaCoreService();

            public RunningCore()
            {
                ScratchCore.UseScratchProgramData("fido-tests");
                WelvaliaLoggingConfiguration.ConfigureServiceLogging("FidoTests", false);
                ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
                _service.Start();
                Core.Post("manage/v2/CreateRealm", new { realm = new { Type = "auth", Id = Realm.Id, Name = Realm.Id, Category = "custom" } });
                Core.Post("manage/v2/SetComponentSettings", new
                {
                    componentType = "webconsole",
                    components = new[] { new { Info = new { Key = "alrilixWebConsole" }, Settings = new { FidoOrigin = Origin } } },
                });
            }

            public void Dispose()
            {
                _service.Stop();
            }
        }
    }
}
