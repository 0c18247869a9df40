using System.Xml;

namespace WELVALIA.Utilities
{
    public static class XmlUtils
    {
        /// <summary>
        /// A document that resolves no external entities or DTDs, so loading untrusted XML cannot
        /// read files or reach the network.
        /// </summary>
        public static XmlDocument CreateSafeXmlDocument()
        {
            return new XmlDocument { XmlResolver = null };
        }
    }
}
