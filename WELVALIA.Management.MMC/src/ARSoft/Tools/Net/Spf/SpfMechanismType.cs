/*
 * SPF mechanism kinds; Unknown takes zero, the value default gives an unset field.
 */
namespace ARSoft.Tools.Net.Spf
{
    public enum SpfMechanismType
    {
        Unknown = 0,
        All = 1,
        Ip4 = 2,
        Ip6 = 3,
        A = 4,
        Mx = 5,
        Ptr = 6,
        Exist = 7,
        Include = 8,
    }
}
