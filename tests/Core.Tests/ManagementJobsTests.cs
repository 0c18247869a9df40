using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using WELVALIA.Core.WindowsService;
using WELVALIA.Utilities.Logging;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The management jobs as the web console and the management tools run them: JSON over HTTP to
    /// the core started the way the program starts it, on the test port, with its storage in a
    /// scratch program-data folder and nothing activated.
    /// </summary>
    [Collection("Running core")]
    public class ManagementJobsTests
    {
        internal const string Admin = "jobs-admin";
        internal const string AdminPassword = "Adm1n-Passw0rd";
        private const string BaseAddress = "http://localhost:18102/";

        private readonly CoreApi _core = new CoreApi(BaseAddress);

        /// <summary>
        /// The session's script-readable cookie, which the console sends back as jwtHash.
        /// </summary>
        private string JwtHash()
        {
            return _core.Cookies.GetCookies(new Uri(BaseAddress))["alrilix_access_token_hash"]?.Value;
        }

        private static object Realm(string id)
        {
            return new { Type = "auth", Id = id };
        }

        private void CreateRealmWithUsers(string realmId, params string[] users)
        {
            _core.Post("manage/v2/CreateRealm", new { realm = new { Type = "auth", Id = realmId, Name = realmId, Category = "custom" } });
            foreach (var user in users)
                _core.Post("manage/v2/CreateUser", new { realm = Realm(realmId), username = user, phone = "+420603123456", email = user + "@example.com", displayname = user });
        }

        [Fact]
        public void TwoUsersAreCreated()
        {
            CreateRealmWithUsers("users", "alice", "bob");

            var users = _core.Post("manage/v2/GetUserList", new { realm = Realm("users") });
            Assert.Equal(new[] { "alice", "bob" }, users.Select(u => (string)u["Name"]).OrderBy(n => n));
        }

        /// <summary>
        /// Assigning a token is user management, which an unactivated subscription refuses.
        /// </summary>
        [Fact]
        public void APskcFileWithTwoTokensIsImportedAndAssigningOneWaitsForTheSubscription()
        {
            CreateRealmWithUsers("tokens", "alice");
            const string token = "<KeyPackage><DeviceInfo><SerialNo>{0}</SerialNo></DeviceInfo>" +
                "<Key Id=\"{0}\" Algorithm=\"urn:ietf:params:xml:ns:keyprov:pskc:hotp\"><AlgorithmParameters><ResponseFormat Length=\"6\" Encoding=\"DECIMAL\"/></AlgorithmParameters>" +
                "<Data><Secret><PlainValue>MTIzNDU2Nzg5MDEyMzQ1Njc4OTA=</PlainValue></Secret><Counter><PlainValue>0</PlainValue></Counter></Data></Key></KeyPackage>";
            var pskc = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><KeyContainer Version=\"1.0\" xmlns=\"urn:ietf:params:xml:ns:keyprov:pskc\">" +
                string.Format(token, "HT-1") + string.Format(token, "HT-2") + "</KeyContainer>";

            var imported = _core.Post("manage/v2/ImportHardTokensFromPskc", new { pskcContents = pskc, pskcPassword = (string)null });
            Assert.Equal(new[] { "HT-1", "HT-2" }, imported["ImportedHardTokens"].Select(t => (string)t["SerialNumber"]));
            Assert.Equal(2, _core.Post("manage/v2/GetAvailableHardTokens", new { }).Count());

            JToken refusal;
            Assert.Equal(HttpStatusCode.BadRequest, _core.Post("manage/v2/AssignHardToken", new { hardTokenSerialNumber = "HT-1", realm = Realm("tokens"), username = "alice" }, out refusal));
            Assert.Equal("LicenseDisabled", (string)refusal["ErrorType"]);
        }

        /// <summary>
        /// RFC 6030: a PBKDF2 key without a PRF element is derived with HMAC-SHA1, whatever its
        /// length (here 32 bytes for AES-256).
        /// </summary>
        [Fact]
        public void APskcFileEncryptedWithAnAes256KeyFromThePasswordIsImported()
        {
            const string password = "Pskc-Passw0rd";
            var salt = Convert.FromBase64String("Ej7/PEpyEpw=");
            byte[] cipherValue;
            using (var kdf = new Rfc2898DeriveBytes(password, salt, 1000))
            using (var aes = Aes.Create())
            {
                aes.Key = kdf.GetBytes(32);
                aes.GenerateIV();
                var secret = Encoding.ASCII.GetBytes("12345678901234567890");
                using (var encryptor = aes.CreateEncryptor())
                    cipherValue = aes.IV.Concat(encryptor.TransformFinalBlock(secret, 0, secret.Length)).ToArray();
            }
            var pskc = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><KeyContainer Version=\"1.0\" xmlns=\"urn:ietf:params:xml:ns:keyprov:pskc\"" +
                " xmlns:pkcs5=\"http://www.rsasecurity.com/rsalabs/pkcs/schemas/pkcs-5v2-0#\" xmlns:xenc11=\"http://www.w3.org/2009/xmlenc11#\" xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\">" +
                "<EncryptionKey><xenc11:DerivedKey><xenc11:KeyDerivationMethod Algorithm=\"http://www.rsasecurity.com/rsalabs/pkcs/schemas/pkcs-5v2-0#pbkdf2\">" +
                "<pkcs5:PBKDF2-params><Salt><Specified>Ej7/PEpyEpw=</Specified></Salt><IterationCount>1000</IterationCount><KeyLength>32</KeyLength></pkcs5:PBKDF2-params>" +
                "</xenc11:KeyDerivationMethod></xenc11:DerivedKey></EncryptionKey>" +
                "<KeyPackage><DeviceInfo><SerialNo>HT-AES256</SerialNo></DeviceInfo>" +
                "<Key Id=\"HT-AES256\" Algorithm=\"urn:ietf:params:xml:ns:keyprov:pskc:hotp\"><AlgorithmParameters><ResponseFormat Length=\"6\" Encoding=\"DECIMAL\"/></AlgorithmParameters>" +
                "<Data><Secret><EncryptedValue><xenc:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/>" +
                "<xenc:CipherData><xenc:CipherValue>" + Convert.ToBase64String(cipherValue) + "</xenc:CipherValue></xenc:CipherData></EncryptedValue></Secret>" +
                "<Counter><PlainValue>0</PlainValue></Counter></Data></Key></KeyPackage></KeyContainer>";

            var imported = _core.Post("manage/v2/ImportHardTokensFromPskc", new { pskcContents = pskc, pskcPassword = password });
            _core.Post("manage/v2/DeleteHardToken", new { hardTokenSerialNumber = "HT-AES256" }, out _);
            Assert.Equal(new[] { "HT-AES256" }, imported["ImportedHardTokens"].Select(t => (string)t["SerialNumber"]));
        }

        /// <summary>
        /// A file of the older PSKC layout without an EncryptionMethod holds its values as plain
        /// text.
        /// </summary>
        [Fact]
        public void AnUnencryptedPskcFileOfTheOlderLayoutIsImported()
        {
            var pskc = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><KeyContainer Version=\"1.0\" xmlns=\"http://www.openauthentication.org/OATH/2006/10/PSKC\">" +
                "<Device><DeviceId><Manufacturer>Example</Manufacturer><SerialNo>HT-OLD</SerialNo></DeviceId>" +
                "<Secret KeyAlgorithm=\"HOTP\"><Usage><ResponseFormat length=\"6\"/></Usage>" +
                "<Data Name=\"SECRET\"><Value>MTIzNDU2Nzg5MDEyMzQ1Njc4OTA=</Value></Data></Secret></Device></KeyContainer>";

            JToken imported;
            _core.Post("manage/v2/ImportHardTokensFromPskc", new { pskcContents = pskc, pskcPassword = (string)null }, out imported);
            _core.Post("manage/v2/DeleteHardToken", new { hardTokenSerialNumber = "HT-OLD" }, out _);
            Assert.Equal(new[] { "HT-OLD" }, imported["ImportedHardTokens"]?.Select(t => (string)t["SerialNumber"]));
        }

        /// <summary>
        /// A display name with non-ASCII letters is given base64-encoded after "::", as the
        /// directory's export tool writes it.
        /// </summary>
        [Fact]
        public void UsersAreImportedFromAnLdfFile()
        {
            _core.Post("manage/v2/CreateRealm", new { realm = new { Type = "auth", Id = "ldf", Name = "ldf", Category = "custom" } });
            var ldf = "dn: CN=carol,CN=Users,DC=example,DC=com\nsAMAccountName: carol\nmobile: +420603123456\n" +
                "displayName:: " + Convert.ToBase64String(Encoding.UTF8.GetBytes("Karolína Nováková")) + "\n\n" +
                "dn: CN=dave,CN=Users,DC=example,DC=com\nsAMAccountName: dave\ndisplayName: Dave\n";

            var result = _core.Post("manage/v2/RealmImportUsers", new
            {
                fileContents = ldf,
                realm = Realm("ldf"),
                options = new { Type = 1, Overwrite = false, Delimiter = "", UserNameColumn = "sAMAccountName", UserPhoneColumn = "mobile", UserEmailColumn = "mail", UserDisplaynameColumn = "displayName" }
            });
            Assert.Equal(2, (int)result["ImportedUserCount"]);
            var users = _core.Post("manage/v2/GetUserList", new { realm = Realm("ldf") });
            Assert.Equal(new[] { "carol", "dave" }, users.Select(u => (string)u["Name"]).OrderBy(n => n));
            Assert.Equal("Karolína Nováková", (string)users.Single(u => (string)u["Name"] == "carol")["Displayname"]);
        }

        [Fact]
        public void ACoreSettingIsSetAndReadBack()
        {
            _core.Post("manage/v2/SetCoreSettings", new { settings = new { MobileAppTokenName = "Example Company" } });

            Assert.Equal("Example Company", (string)_core.Post("manage/v2/GetCoreSettings", new { })["MobileAppTokenName"]);
        }

        [Fact]
        public void ReportsSettingsWithoutElasticsearchAreSaved()
        {
            _core.Post("manage/v2/SetCoreSettings", new { settings = new { Reports = new { } } });

            Assert.NotNull(_core.Post("manage/v2/GetCoreSettings", new { })["Reports"]["ElasticSearch"]);
        }

        [Fact]
        public void ARadiusClientOfARegisteredRadiusServerIsCreatedAndReadBack()
        {
            _core.Post("auth/v2/RegisterComponent", new { componentType = "radius", machineName = "RADIUS-1", componentState = new { Version = "1.0.0" }, componentStartup = true });
            var server = (string)_core.Post("manage/v2/GetComponentSettings", new { componentType = "radius" }).Single()["Info"]["Key"];

            var id = (string)_core.Post("manage/v2/CreateRadiusClient", new { client = new { ClientName = "vpn", ClientIp = "192.0.2.10", SharedSecret = "s3cret", RealmMode = 0 }, componentKey = server })["Id"];

            var client = _core.Post("manage/v2/GetRadiusClientById", new { id, componentKey = server });
            Assert.Equal("192.0.2.10", (string)client["ClientIp"]);
            Assert.Equal("s3cret", (string)client["SharedSecret"]);
        }

        [Fact]
        public void ApiCredentialsAreCreatedAndDeleted()
        {
            var created = _core.Post("manage/v2/CreateApiCredentials", new { credentialsName = "integration", enableAuthApi = true, enableManagementApi = false });
            var username = (string)created["ApiUsername"];
            Assert.NotEmpty((string)created["ApiPassword"]);
            Assert.Contains(username, _core.Post("manage/v2/GetApiCredentials", new { }).Select(c => (string)c["ApiUsername"]));

            _core.Post("manage/v2/DeleteApiCredentials", new { username });
            Assert.DoesNotContain(username, _core.Post("manage/v2/GetApiCredentials", new { }).Select(c => (string)c["ApiUsername"]));
        }

        /// <summary>
        /// The first step gives a token waiting for the second factor; the login screen's second
        /// step (the admin has no 2FA) turns it into a session, which the console proves with the
        /// JWT cookie and its hash in the body, until the logout ends it.
        /// </summary>
        [Fact]
        public void TheAdminLogsIntoTheWebConsoleInTwoStepsAndOut()
        {
            JToken answer;
            Assert.Equal(HttpStatusCode.Unauthorized, _core.Post("WebConsoleLogin", new { username = Admin, password = "wrong" }, out answer));
            _core.Post("WebConsoleLogin", new { username = Admin, password = AdminPassword });

            var step = _core.Post("HandleWebLoginScreenRequest", new { requestJson = "{\"method\":\"StartTwoFactorAuthentication\",\"parameters\":[]}", sessionData = (string)null, jwtHash = JwtHash() });
            Assert.True((bool)JObject.Parse((string)step["Response"])["Whitelisted"]);
            // The token is renewed and then made full in this reply: a browser keeps the first of
            // two tokens in one header, so only the full one may go out.
            Assert.Single(Regex.Matches(_core.SetCookies, "alrilix_access_token="));
            Assert.Equal("(unknown)", (string)_core.Post("WebConsoleRefreshSessionIfNecessary", new { jwtHash = "wrong" })["UserName"]);
            Assert.Equal(Admin + " (web console administrator)", (string)_core.Post("WebConsoleRefreshSessionIfNecessary", new { jwtHash = JwtHash() })["UserName"]);

            var session = _core.Cookies.GetCookies(new Uri(BaseAddress));
            _core.Post("WebConsoleLogout", new { jwtHash = JwtHash() });
            _core.Cookies.Add(session);
            Assert.Equal(HttpStatusCode.BadRequest, _core.Post("WebConsoleRefreshSessionIfNecessary", new { jwtHash = JwtHash() }, out answer));
            Assert.Equal("JwtNotFound", (string)answer["ErrorType"]);
        }

        /// <summary>
        /// Signs the admin in as the web console does: the password, then the login screen's
        /// second step (the admin has no 2FA).
        /// </summary>
        private void SignIn()
        {
            _core.Post("WebConsoleLogin", new { username = Admin, password = AdminPassword });
            _core.Post("HandleWebLoginScreenRequest", new { requestJson = "{\"method\":\"StartTwoFactorAuthentication\",\"parameters\":[]}", sessionData = (string)null, jwtHash = JwtHash() });
        }

        /// <summary>
        /// A management call after the sign-in runs as the signed-in admin (the host's
        /// authorization manager reads the session): the invitation names him, and its code lets a
        /// computer in.
        /// </summary>
        [Fact]
        public void TheSignedInAdminCreatesAnInvitationWhoseCodeIsValid()
        {
            SignIn();
            var expires = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds();
            string text;
            Assert.Equal(HttpStatusCode.OK, _core.Send("manage/v2/CreateInvitation", "{\"name\":\"pc-invitation\",\"expires\":\"\\/Date(" + expires + ")\\/\",\"maxUsages\":1,\"jwtHash\":\"" + JwtHash() + "\"}", out text));
            var invitation = JToken.Parse(text);
            Assert.Equal(Admin + " (web console administrator)", (string)invitation["CreatedBy"]);

            Assert.True((bool)_core.Post("VerifyInvitation", new { code = (string)invitation["Code"], machineName = "PC-2" })["Valid"]);
        }

        [Fact]
        public void TheSignedInAdminCannotDeleteHimself()
        {
            SignIn();
            _core.Post("manage/v2/CreateWebConsoleUser", new { username = "second-admin", phone = (string)null, password = "S3cond-Passw0rd", email = (string)null, displayname = (string)null, jwtHash = JwtHash() });

            JToken refusal;
            Assert.Equal(HttpStatusCode.BadRequest, _core.Post("manage/v2/DeleteWebConsoleUser", new { username = Admin, jwtHash = JwtHash() }, out refusal));
            Assert.Equal("Cannot delete user you are currently using", (string)refusal["Message"]);
        }

        /// <summary>
        /// The licensing server is the vendor's; its address points at this machine, where
        /// nothing answers.
        /// </summary>
        [Fact]
        public void TheSubscriptionIsNotActivatedAndActivationIsRefused()
        {
            var state = _core.Post("manage/v2/GetLicenseStateDetail", new { forceUpdate = true });
            Assert.Equal(0, (int)state["Users"]["Status"]);
            Assert.Equal(0, (int)state["LicenseInfo"]["MaxUsers"]);
            Assert.Equal(0, (int)_core.Post("manage/v2/GetLicenseStateDetail2", new { forceUpdate = true })["Users"]["Status"]);
            Assert.Equal("alrilix", (string)_core.Post("manage/v2/GetCoreInfo", new { })["ProductType"]);
            Assert.Equal(0, (int)_core.Post("manage/v2/GetProductVersionState", new { })["Status"]);

            var activation = _core.Post("manage/v2/Activate_LicenseKey", new { licenseKey = "AAAA-BBBB-CCCC-DDDD", regAttributes = (object)null, fresh = false });
            Assert.Equal(2, (int)activation["Type"]);
            Assert.Equal(0, (int)_core.Post("manage/v2/GetLicenseStateDetail2", new { forceUpdate = false })["Users"]["Status"]);
        }

        [Fact]
        public void AUsersRecoveryKeyIsFetched()
        {
            CreateRealmWithUsers("recovery", "alice");

            var key = (string)_core.Post("manage/v2/GetMasterRecoveryKeyAndInvalidateAfterLogin", new { realm = Realm("recovery"), username = "alice", componentKey = "PC-1", componentType = "windows_login" })["Key"];
            Assert.Matches("^[0-9A-Z]{4}(-[0-9A-Z]{4}){3}$", key);
        }

        /// <summary>
        /// Mono hands a request it could not read (a broken body, a path no operation takes) to
        /// the error handlers outside any operation; the core must answer and keep running.
        /// </summary>
        [Fact]
        public void ARequestTheHostCannotReadLeavesTheCoreRunning()
        {
            string answer;
            Assert.Equal(HttpStatusCode.NotFound, _core.Send("manage/v2/NoSuchOperation", "{}", out answer));
            _core.Send("manage/v2/GetRealms", "{\"realm\":", out answer);

            Assert.NotNull(_core.Post("Discover", new { componentType = (string)null })["ServerVersion"]);
        }
    }
}
