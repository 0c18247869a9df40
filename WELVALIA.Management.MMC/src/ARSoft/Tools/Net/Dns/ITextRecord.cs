/*
 * Internal contract for DNS records whose payload is exposed as one string.
 */
namespace ARSoft.Tools.Net.Dns
{
    internal interface ITextRecord
    {
        string TextData { get; }
    }
}
