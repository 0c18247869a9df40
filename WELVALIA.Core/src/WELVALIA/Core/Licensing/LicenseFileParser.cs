/*
 * Turns a raw activation file into a LicInfo header and a list of LicData records. ParseFile hands
 * the bytes to a native library that writes XML into a preallocated buffer, then passes that text
 * to ParseXml, which can also be called directly with XML. ParseXml checks the SOLVEREN root and
 * its first child, reads the header attributes and adds one LicData per LICENSE child, built from
 * its attributes and its MODEL, UNIT_QUANTITY and ACTIVE_PRODUCT children. Results stay in the
 * instance fields, which callers read through the two properties after parsing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace WELVALIA.Core.Licensing
{
    public class LicenseFileParser
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The native call fills outXml and outErrorMsg up to the capacities passed in; ParseFile
        /// treats a return of 0 as success and any other value as an error code.
        /// </summary>
        [DllImport("Shared.Licensing.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int LoadLicenseFile([MarshalAs(UnmanagedType.LPArray)] byte[] licFileContents, int licFileContentsLen, StringBuilder outXml, int outXmlLength, StringBuilder outErrorMsg, int outErrorMsgLen);

        private LicInfo _licInfo = new LicInfo();
        /// <summary>
        /// This list is never cleared, so each ParseXml call appends: parsing two files on one
        /// instance keeps both sets of licenses, while the header holds only the latest values.
        /// </summary>
        private List<LicData> _licenses = new List<LicData>();

        public LicInfo LicInfo { get { return _licInfo; } }
        public List<LicData> Licenses { get { return _licenses; } }

        /// <summary>
        /// Parses license file from raw binary, calling native code library if necessary.
        /// </summary>
        /// <param name="licenseFileContents">License file raw binary contents.</param>
        public void ParseFile(byte[] licenseFileContents)
        {
            // The XML buffer holds 1024*1024*2 = 2,097,152 characters and the error buffer 256;
            // these capacities are what the native call is told it may write.
            StringBuilder maybeLicenseFileXml = new StringBuilder(1024 * 1024 * 2);
            StringBuilder parseErrMsg = new StringBuilder(256);

            // A null array fails at .Length inside this block, and a missing native library fails
            // at the call, so both are logged below like parse errors and then rethrown.
            try
            {
                int parseRes = LoadLicenseFile(licenseFileContents, licenseFileContents.Length, maybeLicenseFileXml, maybeLicenseFileXml.Capacity, parseErrMsg, parseErrMsg.Capacity);

                if (parseRes != 0)
                {
                    // A result of 5 with error text M becomes the message "M (error code 5).".
                    throw new Exception($"{parseErrMsg} (error code {parseRes}).");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception while loading activation file");

                throw;
            }

            // Reached only after a zero result; the XML is whatever text the native code wrote
            // into the buffer.
            ParseXml(maybeLicenseFileXml.ToString());
        }

        /// <summary>
        /// Returns defaultValue only when the attribute is absent; a present but empty attribute
        /// yields an empty string. Attribute names are matched with their exact case.
        /// </summary>
        private static string ReadXmlAttr(XmlNode node, string value, string defaultValue = "")
        {
            var attr = node.Attributes[value];
            return attr != null ? attr.Value : defaultValue;
        }

        /// <summary>
        /// A missing attribute gives 0, but a present one must parse as uint: "abc" throws
        /// FormatException, and "-1" or "4294967296" throw OverflowException, which escapes
        /// ParseXml.
        /// </summary>
        private static uint ReadXmlUintAttr(XmlNode node, string value)
        {
            var attr = node.Attributes[value];
            return (attr != null) ? (uint.Parse(attr.Value)) : 0;
        }

        static LicData.Product ParseProductNode(XmlNode productNode)
        {
            LicData.Product product = new LicData.Product();

            // Without EXPIRATION_DATE the text is empty, so no conversion runs and
            // ExpirationDateTime stays null.
            product.ExpirationDate = ReadXmlAttr(productNode, "EXPIRATION_DATE", "");
            if (!string.IsNullOrEmpty(product.ExpirationDate))
            {
                product.ExpirationDateTime = ECP3Time.ToDateTime_WithZone(product.ExpirationDate);
            }

            product.ProductCode = ReadXmlAttr(productNode, "PRODUCT_CODE", "");
            product.ProductName = ReadXmlAttr(productNode, "PRODUCT_NAME", "");
            product.ExtendedDays = ReadXmlAttr(productNode, "EXTENDED_PERIOD", "");
            product.RenewalPeriod = ReadXmlAttr(productNode, "RENEWAL_PERIOD", "");

            var features = productNode.SelectSingleNode("FEATURES");
            if (features != null)
            {
                var functionalities = features.SelectSingleNode("FUNCTIONALITIES");
                if (functionalities != null)
                {
                    foreach (XmlNode funcNode in functionalities.SelectNodes("FUNCTIONALITY"))
                    {
                    }
                }
            }
            return product;
        }

        static LicData.UnitQuantity ParseUnitQuantityNode(XmlNode unitQuantityNode)
        {
            LicData.UnitQuantity quantity = new LicData.UnitQuantity();
            quantity.Type = ReadXmlAttr(unitQuantityNode, "TYPE", "");
            quantity.Volume = ReadXmlUintAttr(unitQuantityNode, "VOLUME");
            return quantity;
        }

        static LicData ParseLicenseNode(XmlNode licenseNode)
        {
            LicData licData = new LicData();

            licData.ActivationDate = ReadXmlAttr(licenseNode, "ACTIVATION_DATE", "");
            licData.PublicID = ReadXmlAttr(licenseNode, "PUBLIC_ID", "");
            licData.Username = ReadXmlAttr(licenseNode, "USERNAME", "");
            licData.Password = ReadXmlAttr(licenseNode, "PASSWORD", "");
            licData.Type = ReadXmlAttr(licenseNode, "TYPE", "");
            licData.Flags = ReadXmlUintAttr(licenseNode, "FLAGS");
            licData.DisplayName = ReadXmlAttr(licenseNode, "DISPLAY_NAME", "");
            licData.DealCode = ReadXmlAttr(licenseNode, "DEAL_CODE", "");
            licData.CustomerID = ReadXmlAttr(licenseNode, "CUSTOMER_ID", "");
            licData.CustomerName = ReadXmlAttr(licenseNode, "CUSTOMER_NAME", "");
            licData.NavToken = ReadXmlAttr(licenseNode, "NAVIGATION_TOKEN", "");
            // A missing RENEWABLE counts as true; otherwise only "true" in any letter case does,
            // so "TRUE" is true and "yes" or "1" is false.
            licData.Renewable = (string.Compare(ReadXmlAttr(licenseNode, "RENEWABLE", "true"), "true", StringComparison.OrdinalIgnoreCase) == 0);

            // Only the first MODEL child is read; without one, Model keeps the empty ModelInfo
            // from the LicData constructor.
            var model = licenseNode.SelectSingleNode("MODEL");
            if (model != null)
            {
                licData.Model.Type = ReadXmlAttr(model, "TYPE", "");
                licData.Model.Status = ReadXmlAttr(model, "STATUS", "");
            }

            // Only the first UNIT_QUANTITIES child is used; each UNIT_QUANTITY under it becomes
            // one entry, in document order.
            var quantities = licenseNode.SelectSingleNode("UNIT_QUANTITIES");
            if (quantities != null)
            {
                foreach (XmlNode quantity in quantities.SelectNodes("UNIT_QUANTITY"))
                {
                    licData.Quantity.Add(ParseUnitQuantityNode(quantity));
                }
            }

            // ACTIVE_PRODUCT elements sit directly under LICENSE, with no container element as the
            // quantities have.
            foreach (XmlNode product in licenseNode.SelectNodes("ACTIVE_PRODUCT"))
            {
                licData.ActiveProducts.Add(ParseProductNode(product));
            }

            return licData;
        }

        public void ParseXml(string licenseFileXml)
        {
            // Null and empty input throw different exception types; whitespace-only text passes
            // both checks and fails later in LoadXml.
            if (licenseFileXml == null)
            {
                Logger.Trace("Activation file XML contents empty.");

                throw new ArgumentNullException("xml", "Activation file XML contents can not be empty");
            }

            if (licenseFileXml == String.Empty)
            {
                Logger.Trace("Activation file XML contents empty.");

                throw new ArgumentException("Activation file XML contents can not be empty", "xml");
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(licenseFileXml);
            }
            catch(Exception ex)
            {
                // The load error is only logged; callers get a new XmlException that does not
                // carry it as the inner exception.
                Logger.Error(ex, "Error while attempting to load activation file XML string.");

                throw new XmlException("Unable to load activation file XML string as a valid XML document.");
            }

            XmlElement rootElement = doc.DocumentElement;
            // The root must be named SOLVEREN; a different root is rejected before any data is
            // read.
            if (rootElement == null || rootElement.Name != "SOLVEREN")
            {
                Logger.Error("Invalid root node.");

                throw new XmlException("Invalid root node.");
            }

            // FirstChild is the first node of any kind, so a comment or processing instruction
            // before PRODUCT_LICENSE_FILE fails this check.
            XmlNode licFileNode = rootElement.FirstChild;
            if (licFileNode == null || licFileNode.Name != "PRODUCT_LICENSE_FILE")
            {
                Logger.Error("Invalid product activation file node.");

                throw new XmlException("Invalid product activation file node.");
            }

            // These values overwrite the previous header; SEQUENCE goes through the uint reader
            // and can throw on bad text.
            _licInfo.Id = ReadXmlAttr(licFileNode, "ID", "");
            _licInfo.Version = ReadXmlAttr(licFileNode, "VERSION", "");
            _licInfo.Issued = ReadXmlAttr(licFileNode, "ISSUE_DATE", "");
            _licInfo.ManagingApplicationToken = ReadXmlAttr(licFileNode, "MANAGING_APPLICATION_TOKEN", "");
            _licInfo.Sequence = ReadXmlUintAttr(licFileNode, "SEQUENCE");

            // A bare name selects direct LICENSE children only; if there are none, the header is
            // still set and no licenses are added.
            foreach (XmlNode licenseNode in licFileNode.SelectNodes("LICENSE"))
            {
                _licenses.Add(ParseLicenseNode(licenseNode));
            }
        }
    }
}
