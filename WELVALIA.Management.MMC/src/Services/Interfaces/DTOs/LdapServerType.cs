using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// Each member carries EnumMember, so values are serialized by name; keep the numbers
    /// stable.
    /// </summary>
    [DataContract]
    public enum LdapServerType
    {
        [EnumMember]
        Windows = 0,
        [EnumMember]
        Samba = 1,
        [EnumMember]
        Mac = 2,
        [EnumMember]
        Custom = 3
    }
}
