/*
 * Shared contract for DNS records carrying a single IP address.
 */
using System.Net;

namespace ARSoft.Tools.Net.Dns
{
    public interface IAddressRecord
    {
        IPAddress Address { get; }
    }
}
