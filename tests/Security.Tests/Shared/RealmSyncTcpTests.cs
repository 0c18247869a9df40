/*
 * Writes each settings object with DataContractSerializer and reads it back, so an enum value the
 * data contract cannot carry fails here.
 */
using System.IO;
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.DTOs;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>Realm sync and import settings as the TCP API (DataContractSerializer) carries them.</summary>
    public class RealmSyncTcpTests
    {
        [Fact]
        public void Ldap_server_type_and_import_file_type_go_over_the_tcp_api_and_read_back()
        {
            Assert.Equal(LdapServerType.Samba, RoundTrip(new GetSyncRealmResult { LdapType = LdapServerType.Samba }).LdapType);
            Assert.Equal(RealmImportFileType.ldf, RoundTrip(new RealmImportOptions { Type = RealmImportFileType.ldf }).Type);
        }

        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewinds the stream so ReadObject starts at the beginning of the written data and
                // not at its end.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
