/*
 * SPF modifier kinds, with Unknown taking zero so unset fields read as Unknown.
 */
namespace ARSoft.Tools.Net.Spf
{
    public enum SpfModifierType
    {
        Unknown = 0,
        Redirect = 1,
        Exp = 2,
    }
}
