using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Tests.Shared;
using WELVALIA.Constants;
using WELVALIA.Core;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Email;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Offline;
using WELVALIA.Core.Push;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Services;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.ThriftPush;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.WhitelistFilter;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using Xunit;

// The program-data paths are process-wide statics that the core-service start test points elsewhere
// too, so the tests of this project run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// The authentication jobs on a scratch SQLite storage with the product's own licensing service
    /// and no activation. The service's licence gates stay closed: one test shows they refuse, the
    /// others begin behind them with the classes the service calls after its check (the
    /// authenticator for the OTP, the user state for the failure count and lock-out), each with
    /// what the service hands it. Users get the token a provisioning stores; the OTPs are computed
    /// here from its secret.
    /// </summary>
    public class AuthenticationServiceTests : IDisposable
    {
        private static readonly UserRealm Realm = new UserRealm { Type = "auth", Id = "core-tests-realm" };
        private static readonly RealmKey RealmKey = Realm.ExtractRealmKey();
        private const string UserName = "alice";
        private const string Email = "alice@example.com";

        private readonly string _scratch;
        private readonly StorageProvider _storage;
        private readonly LicensingService _licensing;
        private readonly MailServerStandIn _mail = new MailServerStandIn();
        private readonly MessageSender _messageSender;
        private readonly PushProvisioningServiceThread _pushThread;
        private readonly AuthenticationService _service;
        private readonly Authenticator _authenticator;
        private readonly MrkManagementService _mrk;

        public AuthenticationServiceTests()
        {
            _scratch = ScratchCore.UseScratchProgramData("core-auth-tests");
            _storage = new StorageProvider(null, IntegrationMode.Database, false, DbBaseTypes.Sqlite_Legacy, null);
            RealmManagementService.SaveRealmWithNameConflictsResolution(
                new WELVALIA.Core.Realms.Realm { Key = RealmKey, Name = "Core tests", Category = "custom" }, _storage);

            // Wired as the program wires them (ServerBindings); nothing here is activated.
            var credentialStorage = new SettingsLicensingCredentialStorage(_storage);
            var provisioningApi = new ThriftProvisioningServiceApi("http://127.0.0.1:8090/thrift/api/", new ProvisioningSessionProvider(credentialStorage));
            var licenseHandler = new LicenseHandler(new ALRILIXProductLicInfo(), new ECP3Info("127.0.0.1", 8091, null), new ALRILIXUnitsInfo(), CryptoHelper.EncryptStringToStringWithIV_Aes);
            _licensing = new LicensingService(licenseHandler, credentialStorage, provisioningApi, _storage);

            _messageSender = new MessageSender(provisioningApi, _licensing, _storage, null, _mail);
            var pushStorage = new PushProvisioningServiceStorage(new InMemoryThriftPushProvSignaturesStorage(), _storage);
            _pushThread = new PushProvisioningServiceThread(null, pushStorage, new BCRandomChallengeGenerator(), _storage, _licensing, null, 150);
            var counters = new Counters(_storage);
            var externalPasswordAuthenticator = new ActiveDirectoryPasswordAuthenticator(new DomainHelper(), _storage);
            var hardTokenAuthenticator = new HardTokenAuthenticator(_storage);
            var mrkAuthenticator = new MrkAuthenticator(_storage);
            var pushAuthenticator = new PushAuthenticator(pushStorage, new BCCrypto());

            _service = new AuthenticationService(_storage, _licensing, null, externalPasswordAuthenticator, hardTokenAuthenticator, mrkAuthenticator,
                pushAuthenticator, _pushThread, _messageSender, provisioningApi, new BasicWhitelistFilter(_storage), new ComponentSettingsService(_storage),
                new WELVALIA.Core.Services.StatisticsService(counters, _storage, _licensing, provisioningApi), new DomainHelper());
            _authenticator = new Authenticator(externalPasswordAuthenticator, hardTokenAuthenticator, mrkAuthenticator, pushAuthenticator);
            _mrk = new MrkManagementService(_storage, _licensing, counters);
        }

        public void Dispose()
        {
            _storage.Get().storageWrapper.DisposeContexts();
            try { Directory.Delete(_scratch, true); } catch (IOException) { }
        }

        private WELVALIAUser LoadUser()
        {
            return _storage.Get().userStorage.GetUser(RealmKey, UserName).Value;
        }

        /// <summary>
        /// The user as CreateUser stores it once the subscription has counted it, with these types
        /// enabled; with the mobile app, also the HOTP token ProvisionUnassisted stores once the
        /// provisioning server has registered it. Returns the token.
        /// </summary>
        private SoftTokenSecurityCredential_EventBased CreateUser(bool mobileApp, bool sms)
        {
            _storage.Get().userStorage.CreateUser(RealmKey, UserName, "+420603123456", Email, "Alice", null, null, null, null,
                new EnabledCredentials(sms, mobileApp, false, false, false));
            if (!mobileApp)
                return null;

            var secret = new byte[20];
            RandomNumberGenerator.Create().GetBytes(secret);
            var token = new SoftTokenSecurityCredential_EventBased(secret, 0, "https://provisioning.invalid/p/1", false);
            var user = LoadUser();
            user.Credentials.SoftToken = Option.Create<SoftTokenSecurityCredentialBase>(token);
            _storage.Get().userStorage.SaveUser(user, false);
            return token;
        }

        /// <summary>
        /// HOTP (RFC 4226) of the secret at the given counter, computed here.
        /// </summary>
        private static string Hotp(byte[] secret, long counter)
        {
            var counterBytes = Enumerable.Reverse(BitConverter.GetBytes(counter)).ToArray();
            byte[] hash;
            using (var hmac = new HMACSHA1(secret))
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

        /// <summary>
        /// The parameters UserAuthenticationService.Authenticate hands the service, with the realm
        /// defaults the service adds.
        /// </summary>
        private static CoreAuthParameters LoginParameters(string otp, string computerName = null)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(computerName, null, null, null, null, null, null);
            return new CoreAuthParameters(RealmUtils.AddRealmDefaults(Realm), UserName, otp)
            {
                SmsOtpAllowed = true,
                SoftTokenOtpAllowed = true,
                HardTokenOtpAllowed = true,
                ComputerKey = caller.ComputerKey,
                ComputerName = caller.ComputerName,
                ComponentType = caller.ComponentType
            };
        }

        /// <summary>
        /// The OTP check AuthenticationService.AuthenticateOwa runs on the stored user after its
        /// licence check; a success gives the credentials the service then keeps.
        /// </summary>
        private AuthResultWithCredentials Check(WELVALIAUserState user, CoreAuthParameters ap)
        {
            return _authenticator.Authenticate(user.Credentials, user.EnabledCredentials, ap);
        }

        private static RadiusAuthParameters RadiusParameters(string password)
        {
            return new RadiusAuthParameters(RealmUtils.WithAutoRegParams(Realm), UserName, password)
            {
                SoftTokenOtpAllowed = true,
                SkipFirstFactorValidation = true,
                ComponentType = "radius"
            };
        }

        /// <summary>
        /// The parameters AuthenticateRadius checks an OTP with (no compound password, no push).
        /// </summary>
        private static CoreAuthParameters RadiusOtpParameters(RadiusAuthParameters ap)
        {
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, ap.RadiusCallerName, ap.RadiusMachineName, ap.MrkComponentOld, null, null, ap.ComponentType);
            ap.ComponentType = caller.ComponentType ?? ap.ComponentType;
            ap.ComputerKey = caller.ComputerKey;
            ap.ComputerName = caller.ComputerName;
            var coreAp = ap.ToCoreAuthParameters();
            coreAp.SoftTokenPushAllowed = false;
            return coreAp;
        }

        [Fact]
        public void AnUnactivatedCoreRefusesLoginsAndUserManagement()
        {
            var token = CreateUser(mobileApp: true, sms: false);
            var otp = Hotp(token.SharedSecret, 0);
            var userAuthentication = new UserAuthenticationService(_service, _pushThread);

            Assert.Throws<WelvaliaLicenseDisabledException>(() => userAuthentication.Authenticate(Realm, UserName, otp, null, null, null, null, null, false));
            Assert.Throws<WelvaliaLicenseDisabledException>(() => userAuthentication.StartTwoFactorAuthenticationInternal(
                RealmUtils.WithAutoRegParams(Realm), UserName, null, null, null, true, false, null, null, null, false, false));
            Assert.Throws<WelvaliaLicenseDisabledException>(() => _service.AuthenticateRadius(RadiusParameters(otp)));
            Assert.Throws<WelvaliaLicenseDisabledException>(() => _service.EnableSmsOtps(Realm, UserName));
        }

        [Fact]
        public void TheOtpOfTheTokenLogsInOnceAndAWrongOneIsRefused()
        {
            var token = CreateUser(mobileApp: true, sms: false);
            var otp = Hotp(token.SharedSecret, token.Counter);
            var user = LoadUser();

            Assert.False(Check(user, LoginParameters(WrongOtp(otp))).AuthResult.Authenticated);
            var login = Check(user, LoginParameters(otp));
            Assert.True(login.AuthResult.Authenticated);
            Assert.False(_authenticator.Authenticate(login.Credentials, login.EnabledCredentials, LoginParameters(otp)).AuthResult.Authenticated);
        }

        /// <summary>
        /// The user state counts what the service registers after each check; a success ends the
        /// run of failures.
        /// </summary>
        [Fact]
        public void TheEleventhFailureInARowLocksTheUserUntilUnlocked()
        {
            CreateUser(mobileApp: true, sms: false);
            var user = LoadUser();

            for (var i = 0; i < 10; i++)
                user.RegisterAuthenticationFailure();
            user.RegisterAuthenticationSuccess();
            for (var i = 0; i < 10; i++)
                user.RegisterAuthenticationFailure();
            Assert.False(user.CheckIfAccountShouldBeLockedOut());
            user.RegisterAuthenticationFailure();
            Assert.True(user.CheckIfAccountShouldBeLockedOut());

            // Stored locked; the administrator's unlock clears the lock and the run of failures.
            user.TwoFaLocked = true;
            _storage.Get().userStorage.SaveUser(user, false);
            _service.UnlockUser(Realm, UserName);
            var profile = _service.GetUserProfile(Realm, UserName);
            Assert.False(profile.TwoFactorAuthLocked);
            Assert.Equal(0, profile.UnsuccessfulAttempts);
            Assert.Equal(21, profile.LifetimeFailures);
        }

        /// <summary>
        /// The message sender delivers an OTP message the way the settings choose: by e-mail here,
        /// as the SMS through the vendor's server needs an activated subscription. The SMS OTP the
        /// start of 2FA keeps with the user logs in once.
        /// </summary>
        [Fact]
        public void TheSmsOtpIsDeliveredByEmailAndLogsInOnce()
        {
            CreateUser(mobileApp: false, sms: true);
            new CoreSettingsAccess(_storage.Get().settingsProvider).Set(
                new CoreSettings { Delivery = new DeliverySettings { SendingOTP = DeliveryType.ByEmail, AuthorizedCommand = true } }, _ => true);
            Assert.True(_service.GetAuthenticationTypes(Realm, UserName).Sms);

            var user = LoadUser();
            var credential = SmsSecurityCredential.Create();
            _messageSender.SendMessage(user.Realm, UserName, user.PhoneNumber, string.Format(WELVALIAConstants.OurFormattedFriendlyDefaultLoginMessage, credential.Password),
                MessageType.SendingOTP, credential.Password, user.Email, user.Displayname, null);
            Assert.Equal(Email, _mail.To);
            var sentOtp = new string(_mail.Text.Where(char.IsDigit).ToArray());
            Assert.Equal(credential.Password, sentOtp);

            user.Credentials.SmsOtp = Option.Create(credential);
            Assert.False(Check(user, LoginParameters(WrongOtp(sentOtp))).AuthResult.Authenticated);
            var login = Check(user, LoginParameters(sentOtp));
            Assert.True(login.AuthResult.Authenticated);
            Assert.False(_authenticator.Authenticate(login.Credentials, login.EnabledCredentials, LoginParameters(sentOtp)).AuthResult.Authenticated);
        }

        [Fact]
        public void TheRecoveryKeyLogsInOnceAndOnlyOnItsComputer()
        {
            CreateUser(mobileApp: true, sms: false);
            var key = _mrk.GetMasterRecoveryKeyAndInvalidateAfterLogin(Realm, UserName, "PC-1", null, "windows_login").Key;
            var user = LoadUser();

            Assert.False(Check(user, LoginParameters(key, "PC-2")).AuthResult.Authenticated);
            Assert.True(Check(user, LoginParameters(key, "PC-1")).AuthResult.Authenticated);
            Assert.False(Check(user, LoginParameters(key, "PC-1")).AuthResult.Authenticated);
        }

        [Fact]
        public void RadiusChecksTheOtpByPapAndByMsChapV2WithSessionKeys()
        {
            var token = CreateUser(mobileApp: true, sms: false);
            var user = LoadUser();
            var challenge = new byte[] { 0x21, 0x40, 0x23, 0x24, 0x25, 0x5E, 0x26, 0x2A };
            var chap = new TekRADIUShelper.CHAPHelper();

            var pap = RadiusParameters(Hotp(token.SharedSecret, 0));
            pap.ProtocolType = AuthProtocolType.Plaintext;
            var login = Check(user, RadiusOtpParameters(pap));
            Assert.True(login.AuthResult.Authenticated);

            var msChapV2 = RadiusParameters(null);
            msChapV2.ProtocolType = AuthProtocolType.MsChapV2;
            msChapV2.Challenge = challenge;
            msChapV2.MsChapV2Response = chap.CalcNTChallengeResponse(challenge, Encoding.Unicode.GetBytes(WrongOtp(Hotp(token.SharedSecret, 1))));
            Assert.False(_authenticator.Authenticate(login.Credentials, login.EnabledCredentials, RadiusOtpParameters(msChapV2)).AuthResult.Authenticated);

            msChapV2.MsChapV2Response = chap.CalcNTChallengeResponse(challenge, Encoding.Unicode.GetBytes(Hotp(token.SharedSecret, 1)));
            var result = _authenticator.Authenticate(login.Credentials, login.EnabledCredentials, RadiusOtpParameters(msChapV2)).AuthResult;
            Assert.True(result.Authenticated);
            Assert.StartsWith("S=", result.MsChapV2Success);
            Assert.Equal(32, result.MsChapV2Keys.Length);
        }

        /// <summary>
        /// After an authenticated login, AuthenticateAndSync gives the credential provider the
        /// hashes of the next OTPs its component type caches, and the recovery key of the computer.
        /// </summary>
        [Fact]
        public void TheNextOtpsAreHandedOutAsHashes()
        {
            var token = CreateUser(mobileApp: true, sms: false);
            var ap = LoginParameters(null, "PC-1");

            var localLogin = new ComponentTypeSettingsAccess(_storage.Get().settingsProvider).GetComponentTypeSettings(ap.ComponentType).LocalLoginSettings;
            Assert.Equal(OfflineOTPMode.Cache, localLogin.OfflineMode);
            var generated = new OfflineOtpsGenerator(_storage, new OtpHasher()).GenerateAll(RealmKey, UserName, "salt", localLogin.OfflineOtpsCountSetting ?? 20);

            var hasher = new OtpHasher();
            Assert.Equal(Enumerable.Range(0, 20).Select(i => hasher.CreateHash(Hotp(token.SharedSecret, i), "salt")).ToList(), generated.HashesToSend.Soft);
            Assert.NotNull(_mrk.GetMasterRecoveryKey(Realm, UserName, ap.ComputerKey, ap.ComponentType).Key);
        }

        /// <summary>
        /// Stand-in for the SMTP server: takes the message the core sends.
        /// </summary>
        private class MailServerStandIn : IEmailSender
        {
            public string To;
            public string Text;

            public void SendEmail(string targetEmail, string title, string htmlBodyComponent, string textBody, string emailType, Bitmap bodyBitmap = null, string bodyBitmapId = null)
            {
                To = targetEmail;
                Text = textBody;
            }

            public void SendTestEmail(string smtp, int port, string login, string password, string senderEmail, SmtpSecurity sslTls, string targetEmail) { throw new NotSupportedException(); }
            public bool IsConfigured() { return true; }
        }
    }
}
