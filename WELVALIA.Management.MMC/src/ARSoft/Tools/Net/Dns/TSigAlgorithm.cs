/*
 * TSIG signing hash choices, with Unknown as the zero default.
 */
namespace ARSoft.Tools.Net.Dns
{
    public enum TSigAlgorithm
    {
        Unknown = 0,
        Md5 = 1,
        Sha1 = 2,
        Sha256 = 3,
        Sha384 = 4,
        Sha512 = 5,
    }
}
