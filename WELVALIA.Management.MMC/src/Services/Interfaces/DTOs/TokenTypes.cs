/*
 * HOTP is 1 and TOTP is 2, each marked EnumMember and given a matching text form; no member is 0.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public enum TokenTypes
    {
        [EnumMember]
        [WELVALIA.Services.Interfaces.StringEnums.StringValue("HOTP")]
        HOTP = 1,
        [EnumMember]
        [WELVALIA.Services.Interfaces.StringEnums.StringValue("TOTP")]
        TOTP = 2
    }
}
