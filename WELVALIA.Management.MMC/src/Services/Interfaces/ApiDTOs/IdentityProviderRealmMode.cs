/*
 * Data contract enum whose two members both carry EnumMember, so either value can cross a WCF
 * boundary.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public enum IdentityProviderRealmMode
    {
        [EnumMember]
        AUTO_GENERATED = 0,
        [EnumMember]
        SELECTED_REALM = 1
    }
}
