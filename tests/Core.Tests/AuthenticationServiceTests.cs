using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using WELVALIA.Constants;
using WELVALIA.Core;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Offline;
using WELVALIA.Core.Push;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Services;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Core.ThriftPush;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.WhitelistFilter;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using Xunit;

// The program-data paths are process-wide statics that the core-service start test points elsewhere
// too, so the tests of this project run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// The authentication jobs through the real service classes on a scratch SQLite storage: a user
    /// gets the mobile application (HOTP) provisioned by the core, and the OTPs are computed here
    /// from the secret the core stored.
    /// </summary>
    public class AuthenticationServiceTests : IDisposable
    {
        private static readonly UserRealm Realm = new UserRealm { Type = "auth", Id = "core-tests-realm" };
        private const string UserName = "alice";

        private readonly string _scratch;
        private readonly StorageProvider _storage;
        private readonly LicensingServiceStandIn _licensing = new LicensingServiceStandIn();
        private readonly ProvisioningServerStandIn _provisioningServer = new ProvisioningServerStandIn();
        private readonly AuthenticationService _authenticationService;
        private readonly UserAuthenticationService _userAuthenticationService;
        private readonly MrkManagementService _mrkManagementService;

        public AuthenticationServiceTests()
        {
            _scratch = UseScratchProgramData();
            _storage = new StorageProvider(null, IntegrationMode.Database, false, DbBaseTypes.Sqlite_Legacy, null);

            var messageSender = new MessageSender(_provisioningServer, _licensing, _storage, null, null);
            var pushStorage = new PushProvisioningServiceStorage(new InMemoryThriftPushProvSignaturesStorage(), _storage);
            var pushThread = new PushProvisioningServiceThread(null, pushStorage, new BCRandomChallengeGenerator(), _storage, _licensing, null, 150);
            var counters = new Counters(_storage);

            _authenticationService = new AuthenticationService(
                _storage, _licensing, null,
                new ActiveDirectoryPasswordAuthenticator(new DomainHelper(), _storage),
                new HardTokenAuthenticator(_storage),
                new MrkAuthenticator(_storage),
                new PushAuthenticator(pushStorage, new BCCrypto()),
                pushThread,
                messageSender,
                _provisioningServer,
                new BasicWhitelistFilter(_storage),
                new ComponentSettingsService(_storage),
                new WELVALIA.Core.Services.StatisticsService(counters, _storage, _licensing, _provisioningServer),
                new DomainHelper());
            _userAuthenticationService = new UserAuthenticationService(_authenticationService, pushThread);
            _mrkManagementService = new MrkManagementService(_storage, _licensing, counters);

            RealmManagementService.SaveRealmWithNameConflictsResolution(
                new WELVALIA.Core.Realms.Realm { Key = Realm.ExtractRealmKey(), Name = "Core tests", Category = "custom" }, _storage);
        }

        /// <summary>
        /// Points the program-data paths (where the core keeps its SQLite files) at a scratch
        /// folder.
        /// </summary>
        private static string UseScratchProgramData()
        {
            var scratch = Path.Combine(Path.GetTempPath(), "core-auth-tests-" + Guid.NewGuid().ToString("N"));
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

        public void Dispose()
        {
            _storage.Get().storageWrapper.DisposeContexts();
            try { Directory.Delete(_scratch, true); } catch (IOException) { }
        }

        /// <summary>
        /// A user with the mobile application enabled and provisioned by the core.
        /// </summary>
        private void CreateProvisionedUser()
        {
            _authenticationService.CreateUser(Realm, UserName, "+420603123456", "alice@example.com", "Alice", null);
            _authenticationService.EnableSoftTokens(Realm, UserName);
            _authenticationService.Provision(Realm, UserName);
        }

        private SoftTokenSecurityCredential_EventBased StoredToken()
        {
            var user = _storage.Get().userStorage.GetUser(Realm.ExtractRealmKey(), UserName).Value;
            return (SoftTokenSecurityCredential_EventBased)user.Credentials.SoftToken.Value;
        }

        /// <summary>
        /// HOTP (RFC 4226) of the stored secret at the given counter, computed here.
        /// </summary>
        private static string Hotp(byte[] secret, long counter)
        {
            var counterBytes = Enumerable.Reverse(BitConverter.GetBytes(counter)).ToArray();
            byte[] hash;
            using (var hmac = new System.Security.Cryptography.HMACSHA1(secret))
            {
                hash = hmac.ComputeHash(counterBytes);
            }
            var offset = hash[hash.Length - 1] & 0x0F;
            var value = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            return (value % 1000000).ToString("D6");
        }

        private static string WrongOtp(string otp)
        {
            return ((int.Parse(otp) + 1) % 1000000).ToString("D6");
        }

        private AuthResult Authenticate(string otp, string computerName = null)
        {
            return _userAuthenticationService.Authenticate(Realm, UserName, otp, computerName, null, null, null, null, false);
        }

        [Fact]
        public void AuthenticateAcceptsTheOtpOfTheStoredSecretOnceAndRefusesAWrongOne()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            var otp = Hotp(token.SharedSecret, token.Counter);

            Assert.False(Authenticate(WrongOtp(otp)).Authenticated);
            Assert.True(Authenticate(otp).Authenticated);
            Assert.False(Authenticate(otp).Authenticated);

            var profile = _authenticationService.GetUserProfile(Realm, UserName);
            Assert.Equal(1, profile.LifetimeSuccesses);
            Assert.Equal(2, profile.LifetimeFailures);
            Assert.Equal(1, profile.UnsuccessfulAttempts);
        }

        [Fact]
        public void WrongOtpsLockTheUserOutUntilUnlocked()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            var otp = Hotp(token.SharedSecret, token.Counter);

            for (var i = 0; i < 11; i++)
            {
                Assert.False(Authenticate(WrongOtp(otp)).Authenticated);
            }
            Assert.True(_authenticationService.GetUserProfile(Realm, UserName).TwoFactorAuthLocked);
            Assert.Throws<WelvaliaAccountLockedorDisabled>(() => Authenticate(otp));

            _authenticationService.UnlockUser(Realm, UserName);
            Assert.True(Authenticate(otp).Authenticated);
        }

        [Fact]
        public void AnUnactivatedSubscriptionRefusesAuthentication()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            _licensing.Status = LicenseStatus.NotActivated;

            Assert.Throws<WelvaliaLicenseDisabledException>(() => Authenticate(Hotp(token.SharedSecret, token.Counter)));
        }

        [Fact]
        public void StartTwoFactorAuthenticationSendsAnSmsOtpThatLogsIn()
        {
            _authenticationService.CreateUser(Realm, UserName, "+420603123456", "alice@example.com", "Alice", null);
            _authenticationService.EnableSmsOtps(Realm, UserName);

            var start = _userAuthenticationService.StartTwoFactorAuthenticationInternal(
                RealmUtils.WithAutoRegParams(Realm), UserName, null, null, null, true, false, null, null, null, false, false);

            Assert.True(start.TwoFactorAuthEnabled);
            Assert.True(start.SuccessfulTwoFaTypes.Sms);
            Assert.Equal("+420603123456", _provisioningServer.SmsPhone);
            var sentOtp = new string(_provisioningServer.SmsText.Where(char.IsDigit).ToArray());
            Assert.Equal(6, sentOtp.Length);

            Assert.False(Authenticate(WrongOtp(sentOtp)).Authenticated);
            Assert.True(Authenticate(sentOtp).Authenticated);
            Assert.False(Authenticate(sentOtp).Authenticated);
        }

        [Fact]
        public void RecoveryKeyLogsInOnce()
        {
            CreateProvisionedUser();
            var key = _mrkManagementService.GetMasterRecoveryKeyAndInvalidateAfterLogin(Realm, UserName, "PC-1", null, "windows_login").Key;

            Assert.False(Authenticate(key, "PC-2").Authenticated);
            Assert.True(Authenticate(key, "PC-1").Authenticated);
            Assert.False(Authenticate(key, "PC-1").Authenticated);
        }

        private RadiusAuthParameters RadiusParameters(string password)
        {
            return new RadiusAuthParameters(RealmUtils.WithAutoRegParams(Realm), UserName, password)
            {
                SoftTokenOtpAllowed = true,
                SkipFirstFactorValidation = true,
                ComponentType = "radius"
            };
        }

        [Fact]
        public void RadiusPapAcceptsTheOtpAndRefusesAWrongOne()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            var otp = Hotp(token.SharedSecret, token.Counter);

            var wrong = RadiusParameters(WrongOtp(otp));
            wrong.ProtocolType = AuthProtocolType.Plaintext;
            Assert.False(_authenticationService.AuthenticateRadius(wrong).Authenticated);

            var right = RadiusParameters(otp);
            right.ProtocolType = AuthProtocolType.Plaintext;
            Assert.True(_authenticationService.AuthenticateRadius(right).Authenticated);
        }

        [Fact]
        public void RadiusMsChapV2AcceptsTheOtpWithSessionKeys()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            var otp = Hotp(token.SharedSecret, token.Counter);
            var challenge = new byte[] { 0x21, 0x40, 0x23, 0x24, 0x25, 0x5E, 0x26, 0x2A };
            var chap = new TekRADIUShelper.CHAPHelper();

            var wrong = RadiusParameters(null);
            wrong.ProtocolType = AuthProtocolType.MsChapV2;
            wrong.Challenge = challenge;
            wrong.MsChapV2Response = chap.CalcNTChallengeResponse(challenge, Encoding.Unicode.GetBytes(WrongOtp(otp)));
            Assert.False(_authenticationService.AuthenticateRadius(wrong).Authenticated);

            var right = RadiusParameters(null);
            right.ProtocolType = AuthProtocolType.MsChapV2;
            right.Challenge = challenge;
            right.MsChapV2Response = chap.CalcNTChallengeResponse(challenge, Encoding.Unicode.GetBytes(otp));
            var result = _authenticationService.AuthenticateRadius(right);
            Assert.True(result.Authenticated);
            Assert.StartsWith("S=", result.MsChapV2Success);
            Assert.Equal(32, result.MsChapV2Keys.Length);
        }

        [Fact]
        public void AuthenticateAndSyncHandsOutTheNextOtpsAsHashes()
        {
            CreateProvisionedUser();
            var token = StoredToken();
            var offline = new OfflineAuthenticationService(_userAuthenticationService, _storage,
                new OfflineOtpsGenerator(_storage, new OtpHasher()), new OfflineOtpsSynchronizer(_storage, new OtpHasher()),
                new OfflineOtpsSynchronizerExact(_storage, new OtpHasher()), new OfflineFidoGenerator(_storage), new OfflineFidoSynchronizer(_storage),
                _mrkManagementService, new ComponentSettingsService(_storage));

            var result = offline.AuthenticateAndSync(null, Realm, UserName, "PC-1", Hotp(token.SharedSecret, token.Counter), "salt", null, null, null);

            Assert.True(result.AuthenticationResult.Authenticated);
            var hasher = new OtpHasher();
            Assert.Equal(
                Enumerable.Range(1, 20).Select(i => hasher.CreateHash(Hotp(token.SharedSecret, token.Counter + i), "salt")).ToList(),
                result.OfflineOtpHashes.Soft);
            Assert.NotNull(result.MasterRecoveryKey.Key);
        }

        /// <summary>
        /// Stand-in for the vendor's provisioning server: registers a token and takes an SMS.
        /// </summary>
        private class ProvisioningServerStandIn : IProvisioningServiceApi
        {
            public string SmsPhone;
            public string SmsText;

            public string Provision(string phoneNumber, string name, string email, string tokenData)
            {
                return "https://provisioning.invalid/p/" + Guid.NewGuid().ToString("N");
            }

            public string SendSms(string phoneNumber, string message)
            {
                SmsPhone = phoneNumber;
                SmsText = message;
                return "sent";
            }

            public void SendServerStatistics(string installationId, List<ServerStatistic> stats) { throw new NotSupportedException(); }
            public void SendFeedback(string text, string email) { throw new NotSupportedException(); }
            public ServerIdentity Activate(string licenseIdentityJson) { throw new NotSupportedException(); }
            public bool ReActivate(string licenseIdentityJson) { throw new NotSupportedException(); }
            public bool Deactivate() { throw new NotSupportedException(); }
            public string Upgrade() { throw new NotSupportedException(); }
            public void SendServerInfo() { throw new NotSupportedException(); }
            public bool Ping() { return true; }
        }

        /// <summary>
        /// The tests begin behind the licence gates: this licensing service reports the state a
        /// test sets (activated unless told otherwise) and accepts the users it is told of.
        /// </summary>
        private class LicensingServiceStandIn : ILicensingService
        {
            public LicenseStatus Status = LicenseStatus.Ok;

            public LicenseStatus GetLicenseStateSummary(bool forceUpdate) { return Status; }
            public bool Offline { get { return false; } }
            public bool NotifyUsersAdded(UsageInfo added, out string failDetail) { failDetail = null; return true; }
            public bool NotifyUsersRemoved(UsageInfo removed, out string failDetail) { failDetail = null; return true; }
            public void RefreshLicenseForSmsUsageIfNecessarry() { }
            public bool IsActivatedInternal(bool hard = false) { return Status != LicenseStatus.NotActivated; }

            public UsageInfo GetUsageInfo(bool forceUpdate) { throw new NotSupportedException(); }
            public LicenseInfo GetLicenseInfo(bool? isActivatedInternal = null) { throw new NotSupportedException(); }
            public LicenseInfo UpdateLicenseInfo() { throw new NotSupportedException(); }
            public LicenseState2 GetLicenseStateDetail(bool forceUpdate) { throw new NotSupportedException(); }
            public bool IsActivatedInternalOld() { throw new NotSupportedException(); }
            public ActivationType GetActivationType() { throw new NotSupportedException(); }
            public void RecountUsers() { }
            public ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, bool fresh) { throw new NotSupportedException(); }
            public ActivateResponse Activate_BusinessAccount_PhaseOne(string email, string password) { throw new NotSupportedException(); }
            public ActivateResponse Activate_BusinessAccount_PhaseTwo(string selectedLicensePool, bool fresh) { throw new NotSupportedException(); }
            public ActivateResponse Activate_Offline(string offlineLicFileContents) { throw new NotSupportedException(); }
            public DeactivateResponse Deactivate() { throw new NotSupportedException(); }
            public NotifyOnUpgradeResponse NotifyOnUpgrade() { throw new NotSupportedException(); }
            public void SendFeedback(string text, string email) { throw new NotSupportedException(); }
        }
    }
}
