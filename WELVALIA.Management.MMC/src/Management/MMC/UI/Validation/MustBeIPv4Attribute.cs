/*
 * Validation attribute that accepts only IPv4 address strings and passes its order and error
 * message to its base class.
 */
using System.Net;
using System.Net.Sockets;

namespace WELVALIA.Management.MMC.UI.Validation
{
    /// <summary>
    /// Passes only a non-empty string that IPAddress.TryParse accepts as an IPv4 address.
    /// </summary>
    public class MustBeIPv4Attribute : OrderedValidationAttribute
    {
        public MustBeIPv4Attribute(int order, string errorMessage) : base(order, errorMessage)
        {
        }

        public MustBeIPv4Attribute(string errorMessage) : this(0, errorMessage)
        {
        }

        public override bool IsValid(object value)
        {
            // A value that is not a string becomes null here and fails.
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            IPAddress ip;
            if (!IPAddress.TryParse(text, out ip) || ip.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }

            return true;
        }
    }
}
