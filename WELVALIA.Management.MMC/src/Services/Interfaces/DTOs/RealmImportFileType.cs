/*
 * Lists two import file formats, both marked EnumMember so they can cross WCF.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public enum RealmImportFileType
    {
        [EnumMember]
        csv = 0,
        [EnumMember]
        ldf = 1
    }
}
