/*
 * SPF qualifiers and evaluation results, with None as the zero default.
 */
namespace ARSoft.Tools.Net.Spf
{
    public enum SpfQualifier
    {
        None = 0,
        Pass = 1,
        Fail = 2,
        SoftFail = 3,
        Neutral = 4,
        TempError = 5,
        PermError = 6,
    }
}
