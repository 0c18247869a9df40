/*
 * Sender ID check scopes, with Unknown as the zero default value.
 */
namespace ARSoft.Tools.Net.Spf
{
    public enum SenderIDScope
    {
        Unknown = 0,
        MFrom = 1,
        Pra = 2,
    }
}
