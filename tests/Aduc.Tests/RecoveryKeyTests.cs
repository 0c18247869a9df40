using System.IO;
using System.Linq;
using AducHost;
using WELVALIA.Management.ADUC.SingleUser;
using WELVALIA.Services.Connector;
using WELVALIA.Utilities.Realms;
using Xunit;

namespace Aduc.Tests
{
    [Collection("aduc")]
    public class RecoveryKeyTests
    {
        private readonly Domain _domain;

        public RecoveryKeyTests(Domain domain)
        {
            _domain = domain;
        }

        /// <summary>
        /// One selected user gets the single-user page; its window shows the user's recovery key
        /// for the Windows logon of a registered machine, the key the core gives for it.
        /// </summary>
        [Fact]
        public void ShowsTheUsersRecoveryKeyForAMachine()
        {
            Core.RegisterComponent("windows_login", "PC1");
            var output = new StringWriter();
            string key;
            using (var host = new Host(output))
            {
                var sheet = host.Open(new[] { _domain.UserPath("Alice Example") });
                Assert.IsType<SingleUserPropertyPage>(sheet.Pages[0]);
                key = host.ShowRecoveryKey(sheet);
                host.Close(sheet);
            }

            Assert.Contains("[recovery key] Show MRK: Windows Login, PC1 (running as SYSTEM)", output.ToString());
            var management = Connector.Instance.ApiService_Management;
            var machine = management.GetComponentSettings("windows_login").Single().Info.Key;
            Assert.Equal(management.GetMasterRecoveryKeyAndInvalidateAfterLogin(StandardRealms.CreateRealmForAdDomain("example.com"), "alice", machine, "windows_login").Key, key);
        }
    }
}
