/*
 * Checks how realm and user keys identify stored records: RealmKey's text form and its parse,
 * UserKey equality when used as a dictionary key, and the defaults and checks in RealmUtils and
 * ExtractRealmKey.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>Realm and user keys: how stored records and users are found again.</summary>
    public class RealmKeyTests
    {
        [Fact]
        public void Realm_text_puts_the_id_first_and_reads_back_even_with_separators_in_the_id()
        {
            // The id comes first, followed by a dot and the type.
            Assert.Equal("realm-1.auth", new RealmKey { Type = "auth", Id = "realm-1" }.Text);

            var key = new RealmKey { Type = "auth", Id = @"corp.example.com\eu" };
            // FromText must rebuild an equal key even when the id contains dots and a backslash,
            // so it cannot simply split at the first dot.
            Assert.Equal(key, RealmKey.FromText(key.Text));
        }

        [Fact]
        public void User_keys_find_the_same_user_whatever_the_case_of_the_name()
        {
            var realm = new RealmKey { Type = "auth", Id = "realm-1" };
            var users = new Dictionary<UserKey, string> { { new UserKey { Realm = realm, UserName = "Alice" }, "found" } };

            // The same user is found whatever the case of the name, but not under another realm,
            // so UserKey's equality and hash ignore the case of UserName.
            Assert.True(users.ContainsKey(new UserKey { Realm = new RealmKey { Type = "auth", Id = "realm-1" }, UserName = "ALICE" }));
            Assert.False(users.ContainsKey(new UserKey { Realm = new RealmKey { Type = "auth", Id = "realm-2" }, UserName = "Alice" }));
        }

        [Fact]
        public void Realm_defaults_fill_a_missing_type_and_unknown_types_or_missing_ids_are_refused()
        {
            // A realm without a Type gets "auth"; an unknown type and an empty id both throw.
            Assert.Equal("auth", RealmUtils.AddRealmDefaults(new UserRealm { Id = "realm-1" }).Type);
            Assert.ThrowsAny<System.Exception>(() => RealmUtils.AddRealmDefaults(new UserRealm { Type = "other", Id = "realm-1" }));
            Assert.ThrowsAny<System.Exception>(() => new UserRealm { Type = "auth", Id = "" }.ExtractRealmKey());
        }
    }
}
