/*
 * Imports HOTP hard tokens from PSKC XML. ValidatePskcXml loads the text into an XmlDocument and
 * rejects input that is null, empty, unparseable or whose root does not declare the PSKC
 * namespace. ParsePskcDocument hands each KeyPackage element in that namespace to
 * ParseHardTokenNode, which either builds an HOTPHardTokenData or returns None to skip the
 * package, and then drops duplicates. Missing fields or a non-base64 secret only skip a package,
 * while an unparseable date or number aborts the whole import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using WELVALIA.Utilities.Collections;
using NLog;
using System.Globalization;

namespace WELVALIA.Core.HardTokens
{
    public class PskcImporter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used when a key package has no Manufacturer or Issuer element, or that element is empty.
        /// </summary>
        private const string DefaultManufacturer = "Undefined";
        private const string DefaultIssuer = "Undefined";

        private const string PskcNamespaceUri = "urn:ietf:params:xml:ns:keyprov:pskc";

        /// <summary>
        /// Key Algorithm attributes are compared exactly and case-sensitively with these entries,
        /// and a package with any other algorithm is skipped.
        /// </summary>
        private static readonly IList<string> ValidKeyAlgorithmValues = new List<string>()
            {
                "urn:ietf:params:xml:ns:keyprov:pskc:hotp",
                // Support also wrong URI, which however is used and anticipated by many clients
                "urn:ietf:params:xml:ns:keyprov:pskc#hotp"
            };

        /// <summary>
        /// Validates that the input string represents a valid XML document, and contains supported PSKC structure.
        /// </summary>
        public XmlDocument ValidatePskcXml(string xml)
        {
            if (xml == null)
            {
                Logger.Trace("PSKC XML contents null.");
                throw new ArgumentNullException("xml", "PSKC XML contents may not be null");
            }

            // Whitespace-only input passes this check and fails in LoadXml instead.
            if (xml == string.Empty)
            {
                Logger.Trace("PSKC XML contents empty");
                throw new ArgumentException("PSKC XML contents may not be empty", "xml");
            }

            var doc = new XmlDocument();
            // With no resolver, external resources such as external DTDs or entities are not
            // fetched while the document loads.
            doc.XmlResolver = null;
            // NOTE: Here we are not validating the XML document against the PSKC schema.
            // At the moment it is not required, and also not trivial task, as this would require embedding the PSKC XSDs.
            // The PSKC XSD imports XSDs from several other namespaces, which are not publicly accessible.
            // We would have to modify the imported XSDs for our needs, however this would be quite difficult, as many of
            // these XSDs are quite complex. Therefore, we’ll put this off for the moment.

            try
            {
                doc.LoadXml(xml);
            }
            catch (Exception ex)
            {
                // The original exception is only logged, and callers receive a plain XmlException
                // that does not carry it as inner exception.
                Logger.ErrorException("Error while attempting to load PSKC XML string.", ex);
                throw new XmlException("Unable to load PSKC XML string as a valid XML document.");
            }            

            var rootElement = doc.DocumentElement;
            if (rootElement == null)
            {
                Logger.Error("File does not contain a root node.");
                throw new XmlException("Document does not have a root node.");
            }

            bool namespaceUriFound = false;
            // Accepts a default declaration (xmlns="…") or a prefixed one (xmlns:p="…") on the
            // root whose value is exactly the PSKC URI. Declarations on descendants are not
            // examined, and the root element's own namespace is not checked.
            foreach (XmlAttribute attribute in rootElement.Attributes)
            {
                if (attribute.Value == PskcNamespaceUri)
                {
                    if (attribute.Name == "xmlns" || attribute.Prefix == "xmlns")
                    {
                        namespaceUriFound = true;
                        break;
                    }
                }
            }

            if (!namespaceUriFound)
            {
                Logger.Error("File does not contain RFC 6030 specified namespace for PSKC.");
                // Only the default namespace is reported, so a document that uses only prefixed
                // declarations logs "<not found>".
                Logger.Error("Namespace of file: {0}",
                    rootElement.HasAttribute("xmlns") ? rootElement.Attributes["xmlns"].Value : "<not found>");
                throw new XmlException("File does not contain RFC 6030 specified namespace for PSKC.");
            }

            return doc;
        }

        /// <summary>
        /// An exception from any single package aborts the import with an XmlException. Packages
        /// that return None are simply left out, and duplicates as judged by DistinctTokenComparer
        /// are removed at the end.
        /// </summary>
        public IList<HardTokenData> ParsePskcDocument(XmlDocument document)
        {
            var tokens = new List<HardTokenData>();

            var nsmgr = new XmlNamespaceManager(document.NameTable);
            // Binding the fixed prefix "ns" to the PSKC URI lets the XPath queries in
            // ParseHardTokenNode match elements whatever prefix, or default namespace, the
            // document itself uses.
            nsmgr.AddNamespace("ns", PskcNamespaceUri);

            var keyPackages = document.GetElementsByTagName("KeyPackage", PskcNamespaceUri);
            for (int i = 0; i < keyPackages.Count; i++)
            {
                try
                {
                    var hardTokenData = ParseHardTokenNode(keyPackages[i], nsmgr);
                    if (hardTokenData.HasValue)
                    {
                        tokens.Add(hardTokenData.Value);
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorException(String.Format("Error while attempting to parse hard token node {0}.", i), ex);
                    throw new XmlException("Unable to parse PSKC document.");
                }
            }

            return tokens.Distinct(new DistinctTokenComparer()).ToList();
        }

        /// <summary>
        /// Returns None when required data is missing. Throws when a date, counter or length is
        /// present but cannot be converted, which ParsePskcDocument turns into a failure of the
        /// whole document.
        /// </summary>
        private Option<HardTokenData> ParseHardTokenNode(XmlNode hardTokenNode, XmlNamespaceManager nsmgr)
        {
            if (hardTokenNode == null)
            {
                return new None<HardTokenData>();
            }

            // All paths are relative to the KeyPackage node, and each lookup yields null when the
            // element is absent.
            var serialNumberNode = hardTokenNode.SelectSingleNode("./ns:DeviceInfo/ns:SerialNo", nsmgr);
            var manufacturerNode = hardTokenNode.SelectSingleNode("./ns:DeviceInfo/ns:Manufacturer", nsmgr);
            var sharedSecretNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:Secret/ns:PlainValue", nsmgr);
            var issuerNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Issuer", nsmgr);
            var counterNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:Counter/ns:PlainValue", nsmgr);
            var otpLengthNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:AlgorithmParameters/ns:ResponseFormat", nsmgr);
            var startDateNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Policy/ns:StartDate", nsmgr);
            var expiryDateNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Policy/ns:ExpiryDate", nsmgr);
            var keyNode = hardTokenNode.SelectSingleNode("./ns:Key", nsmgr);

            // A missing PlainValue node also ends in the catch below, so such a package is skipped
            // rather than failing the import.
            try
            {
                // Check that the shared secret is in a correct format
                Convert.FromBase64String(sharedSecretNode.InnerText);
            }
            catch (Exception ex)
            {
                Logger.ErrorException(String.Format("Error while attempting to parse hard token node: SharedSecret not in base64 encoding.", new object[0]), ex);
                return new None<HardTokenData>();
            }

            if (otpLengthNode != null && otpLengthNode.Attributes != null && otpLengthNode.Attributes["Length"] != null
                && keyNode != null && keyNode.Attributes != null && keyNode.Attributes["Algorithm"] != null)
            {
                var otpLengthAttr = otpLengthNode.Attributes["Length"];

                // Serial number, a non-empty secret and a counter element are required. An
                // Algorithm outside ValidKeyAlgorithmValues also skips the package.
                if (serialNumberNode != null
                    && sharedSecretNode != null && sharedSecretNode.InnerText != string.Empty
                    && counterNode != null
                    && otpLengthAttr != null
                    && ValidKeyAlgorithmValues.Contains(keyNode.Attributes["Algorithm"].InnerText))
                {
                    string manufacturer = null;
                    if (manufacturerNode != null) manufacturer = manufacturerNode.InnerText;
                    if (String.IsNullOrEmpty(manufacturer)) manufacturer = DefaultManufacturer;

                    string issuer = null;
                    if (issuerNode != null) issuer = issuerNode.InnerText;
                    if (String.IsNullOrEmpty(issuer)) issuer = DefaultIssuer;

                    // Missing policy dates default to the widest range, MinValue to MaxValue, so
                    // the file imposes no validity limit.
                    var startDate = DateTime.MinValue;
                    if (startDateNode != null)
                        startDate = DateTime.ParseExact(startDateNode.InnerText, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                    var expiryDate = DateTime.MaxValue;
                    if (expiryDateNode != null)
                        expiryDate = DateTime.ParseExact(expiryDateNode.InnerText, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

                    // Counter and OTPLength go through Convert, so non-numeric text throws and
                    // aborts the import. For example, Length="6" gives OTPLength 6.
                    return new Some<HardTokenData>(
                        new HOTPHardTokenData()
                        {
                            SerialNumber = serialNumberNode.InnerText,
                            Manufacturer = manufacturer,
                            SharedSecret = Convert.FromBase64String(sharedSecretNode.InnerText),
                            Issuer = issuer,
                            Counter = Convert.ToInt64(counterNode.InnerText),
                            OTPLength = Convert.ToInt32(otpLengthAttr.InnerText),
                            StartDate = startDate,
                            ExpiryDate = expiryDate
                        });
                }

                return new None<HardTokenData>();
            }

            return new None<HardTokenData>();
        }
    }
}
