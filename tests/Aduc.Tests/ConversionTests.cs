/*
 * Checks how LDAP paths from ADUC are turned into core users, using the shared domain and core
 * fixtures of the aduc collection. One test calls the conversion directly. The other goes through
 * the host's property sheet to see how a path that cannot be parsed is reported.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AducHost;
using WELVALIA.Management.ADUC.Tools;
using Xunit;

namespace Aduc.Tests
{
    [Collection("aduc")]
    public class ConversionTests
    {
        private readonly Domain _domain;

        public ConversionTests(Domain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void LdapPathsBecomeUsersOfTheirDomainsRealm()
        {
            // GetUsersWithPossibleWaiting returns once the background conversion of both paths has
            // finished; the users come back in path order.
            var users = new BackgroundUsersConversion(new List<string> { _domain.UserPath("Alice Example"), _domain.UserPath("Bob Example") }).GetUsersWithPossibleWaiting();

            Assert.Equal(new[] { "alice (example.com)", "bob (example.com)" }, users.Select(u => u.ToString()));
            Assert.All(users, u => Assert.Equal(new[] { "auth", Domain.DomainGuid, "ad_ldap" }, new[] { u.Realm.Type, u.Realm.Id, u.Realm.Category }));
            // The conversion also stores the users in the core, so the user can be read back from
            // its storage.
            Assert.Equal("bob", Core.User("bob").AD.Username);
        }

        /// <summary>
        /// A path without a distinguished name after the host aborts the whole conversion: the page
        /// shows the error and lists nobody.
        /// </summary>
        [Fact]
        public void UnparseablePathShowsTheErrorOnThePage()
        {
            var output = new StringWriter();
            using (var host = new Host(output))
            {
                var sheet = host.Open(new[] { _domain.UserPath("Alice Example"), _domain.RootPath });
                host.Report(sheet);
                host.Close(sheet);
            }

            Assert.Contains("[dialog] Error: Error in WELVALIA Management. System.Exception(Unable to extract domain name)", output.ToString());
            Assert.DoesNotContain("alice", output.ToString());
        }
    }
}
