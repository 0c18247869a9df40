/*
 * Returned after a synchronized realm is created. It holds the identifier given to the new realm,
 * its name, and the outcome of the first synchronization run in a nested SyncRealmDone.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class CreateSyncRealmResult
    {
        [DataMember]
        [Description("Used as the new realm ID.")]
        public string SyncServerGuid { get; set; }

        [DataMember]
        [Description("Name of the new realm.")]
        public string RealmName { get; set; }

        [DataMember]
        [Description("Information about first synchronization result.")]
        public SyncRealmDone Processed { get; set; }
    }
}
