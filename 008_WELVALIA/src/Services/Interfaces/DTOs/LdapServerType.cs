using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// No member carries EnumMember, so values are not serializable by name; keep the numbers
    /// stable.
    /// </summary>
    [DataContract]
    public enum LdapServerType
    {
        Windows = 0,
        Samba = 1,
        Mac = 2,
        Custom = 3
    }
}
