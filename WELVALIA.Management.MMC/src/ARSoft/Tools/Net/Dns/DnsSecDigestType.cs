/*
 * DNSSEC digest algorithm codes, one byte, matching the DNS wire numbers.
 */
namespace ARSoft.Tools.Net.Dns
{
    public enum DnsSecDigestType : byte
    {
        Sha1 = 1,
        Sha256 = 2,
    }
}
