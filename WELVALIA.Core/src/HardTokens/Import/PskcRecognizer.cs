using NLog;
using System;
using System.Xml;

namespace WELVALIA.Core.HardTokens.Import
{
    /// <summary>
    /// Used to recognize a PSKC document.
    /// </summary>
    public class PskcRecognizer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Types of supported PSKC standard for <see cref="PskcRecognizer"/>.
        /// </summary>
        public enum PskcType
        {
            /// <summary>
            /// RFC 6030 standard.
            /// </summary>
            RFC6030,

            /// <summary>
            /// Non-standard document standard.
            /// 
            /// Used by many distributors.
            /// </summary>
            NonStandard
        }

        /// <summary>
        /// Result returned from <see cref="ValidateAndRecognize"/>.
        /// </summary>
        public class PskcResult
        {
            /// <summary>
            /// Detected type. No default value.
            /// </summary>
            public PskcType type;

            /// <summary>
            /// Loaded XmlDocument.
            /// </summary>
            public XmlDocument loadedDocument;
        }

        /// <summary>
        /// <para>Validates the given XML document and attempts to automatically recognize its type (PSKC standard version).</para>
        /// <para>
        ///     Checks for the following:
        ///     - Makes sure that <see cref="xml"/> is a well-formed XML document.
        ///     - Makes sure that the document has a root node.
        ///     - Is tries to recognize the type by searching in the namespaces defined as attributes of the root node.
        /// </para>
        /// </summary>
        /// <param name="xml">The <see cref="string"/> containing XML data.</param>
        /// <exception cref="ArgumentNullException">Thrown when <see cref="xml"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when <see cref="xml"/> is an empty string.</exception>
        /// <exception cref="XmlException">Thrown when the document is not valid or a supported PSKC format cannot be found.</exception>
        /// <returns>A <see cref="PskcResult"/> class, containing recognition and validation results.</returns>
        public static PskcResult ValidateAndRecognize(string xml)
        {
            if (xml == null)
            {
                Logger.Trace("PSKC XML contents null.");
                throw new ArgumentNullException("xml", "PSKC XML contents may not be null");
            }

            // Only the exact empty string is rejected here; whitespace-only input fails later when
            // loading.
            if (xml == string.Empty)
            {
                Logger.Trace("PSKC XML contents empty.");
                throw new ArgumentException("PSKC XML contents may not be empty", "xml");
            }

            // The document comes from the shared factory so every load here uses the same XML
            // reader settings.
            var document = Utilities.XmlUtils.CreateSafeXmlDocument();

            try
            {
                document.LoadXml(xml);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while attempting to load PSKC XML string.");
                // The original parser error is logged but not passed on; callers only see this
                // generic XmlException.
                throw new XmlException("Unable to load PSKC XML string as a valid XML document.");
            }

            var rootNode = document.DocumentElement;

            if (rootNode == null)
            {
                Logger.Error("File does not contain a root node.");
                throw new XmlException("Document does not have a root node.");
            }

            PskcType? type = null;

            foreach (XmlAttribute nodeAttribute in rootNode.Attributes)
            {
                // Only namespace declarations are checked: the default xmlns and any prefixed
                // xmlns:alias.
                if (nodeAttribute.Name != "xmlns" && nodeAttribute.Prefix != "xmlns") continue;

                // The RFC 6030 namespace wins as soon as it is seen; the check stops at the first
                // declaration that matches a known URI.
                if (nodeAttribute.Value == "urn:ietf:params:xml:ns:keyprov:pskc")
                {
                    type = PskcType.RFC6030;
                    break;
                }

                // Both legacy URIs are handled by the non-standard importer, which picks between
                // them by the default namespace alone.
                if (nodeAttribute.Value == "http://www.openauthentication.org/OATH/2006/10/PSKC"
                    || nodeAttribute.Value == "urn:ietf:params:xml:ns:keyprov:container")
                {
                    type = PskcType.NonStandard;
                    break;
                }
            }

            // With no known namespace the document is rejected even if it is well formed.
            if (type == null)
            {
                Logger.Error("File does not contain valid namespace for PSKC.");
                Logger.Error("Namespace of file: {0}", rootNode.HasAttribute("xmlns") ? rootNode.Attributes["xmlns"].Value : "<not found>");
                throw new XmlException("File does not contain valid namespace for PSKC.");
            }

            return new PskcResult
            {
                type = type.Value,
                loadedDocument = document
            };
        }
    }
}
