/*
 * Turns a PSKC key-container XML document (namespace urn:ietf:params:xml:ns:keyprov:pskc) into
 * HOTP or TOTP hard-token records. ParsePskcDocument first builds the document-wide encryption key
 * from the optional EncryptionKey element and the password. It then builds the MAC settings, which
 * need that key because the MAC key is itself encrypted. Each KeyPackage is then parsed by
 * ParseHardTokenNode. Each value element, such as Secret, Counter or TimeInterval, is read through
 * GetNodeValue, which takes a plain value or decrypts an encrypted one and checks its MAC.
 * Packages that fail are logged and skipped, and duplicate tokens are removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using WELVALIA.Core.Authentication.Otp;
using NLog;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace WELVALIA.Core.HardTokens.Import
{
    public class PskcImporter_RFC6030
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used both as the URI behind the XPath prefix "ns" and for the namespace-aware KeyPackage
        /// lookup.
        /// </summary>
        public const string PskcNamespaceUri = "urn:ietf:params:xml:ns:keyprov:pskc";
        /// <summary>
        /// Two accepted spellings of the HOTP algorithm URI; List.Contains compares them exactly
        /// and case-sensitively.
        /// </summary>
        private static readonly IList<string> HotpKeyAlgorithmValues = new List<string>() { "urn:ietf:params:xml:ns:keyprov:pskc:hotp", "urn:ietf:params:xml:ns:keyprov:pskc#hotp" };
        private static readonly IList<string> TotpKeyAlgorithmValues = new List<string>() { "urn:ietf:params:xml:ns:keyprov:pskc:totp", "urn:ietf:params:xml:ns:keyprov:pskc#totp" };

        /// <summary>
        /// A null instance means the document has no EncryptionKey. An instance with a null Key
        /// means encryption is declared but no password was given, so encrypted values cannot be
        /// read.
        /// </summary>
        private class GlobalEncryptionParams
        {
            public KeyParameter Key;
        }

        /// <summary>
        /// Algorithm holds a name from DigestAlgorithmUriToAlgorithm, such as "HMAC-SHA256"; Key
        /// holds the decrypted MACKey bytes.
        /// </summary>
        private class GlobalDigestParams
        {
            public string Algorithm;
            public byte[] Key;
        }

        /// <summary>
        /// Returns one record for each KeyPackage that parsed, after duplicates are removed. Errors
        /// in the global encryption or MAC setup are not caught here, so they fail the whole call,
        /// while an error inside one package only drops that package.
        /// </summary>
        public IList<HardTokenData> ParsePskcDocument(XmlDocument document, string password)
        {
            Logger.Trace("Preparing namespace manager");
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("ns", PskcNamespaceUri);

            Logger.Trace("Preparing global params");
            GlobalEncryptionParams encryptionParams = GetGlobalEncryptionParams(document, password);
            // The order matters: the MAC key is stored encrypted, so it can only be read once the
            // encryption key exists.
            GlobalDigestParams digestParams = GetGlobalDigestParams(document, encryptionParams); // depends on encryption params

            Logger.Trace("Getting key packages");
            // Finds KeyPackage elements at any depth, but only in the PSKC namespace; a KeyPackage
            // without that namespace is not found.
            XmlNodeList hardTokenNodes = document.GetElementsByTagName("KeyPackage", PskcNamespaceUri);

            Logger.Trace("Key packages count: {0}", hardTokenNodes.Count);
            List<HardTokenData> hardTokens = new List<HardTokenData>();
            for (int i = 0; i < hardTokenNodes.Count; i++)
            {
                Logger.Trace("Processing hard token node: {0}", i);
                // A failure in one package, such as a missing field, bad date or MAC mismatch, is
                // logged with its index and skipped. The result can therefore be shorter than the
                // package count, or empty.
                try
                {
                    HardTokenData hardToken = ParseHardTokenNode(hardTokenNodes[i], nsmgr, encryptionParams, digestParams);
                    hardTokens.Add(hardToken);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error while processing hard token node {0}.", i);
                }
            }
            Logger.Trace("Hard tokens count: {0}", hardTokens.Count);
            // Distinct keeps the first occurrence of each token that DistinctTokenComparer treats
            // as equal.
            List<HardTokenData> uniqueHardTokens = hardTokens.Distinct(new DistinctTokenComparer()).ToList();
            Logger.Trace("Unique hard tokens count: {0}", uniqueHardTokens.Count);
            return uniqueHardTokens;
        }

        /// <summary>
        /// Reads one KeyPackage into a HOTPHardTokenData or TOTPHardTokenData, chosen by the Key
        /// element's Algorithm attribute. All paths are relative to the package, so each package is
        /// read on its own. Missing optional parts fall back to defaults; missing required parts or
        /// unknown algorithms throw, and the caller catches the exception.
        /// </summary>
        private HardTokenData ParseHardTokenNode(XmlNode hardTokenNode, XmlNamespaceManager nsmgr, GlobalEncryptionParams encryptionParams, GlobalDigestParams digestParams)
        {
            Logger.Trace("Getting nodes");

            // key package node
            XmlNode serialNoNode = hardTokenNode.SelectSingleNode("./ns:DeviceInfo/ns:SerialNo", nsmgr);
            XmlNode manufacturerNode = hardTokenNode.SelectSingleNode("./ns:DeviceInfo/ns:Manufacturer", nsmgr);
            XmlNode sharedSecretNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:Secret", nsmgr);
            XmlNode issuerNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Issuer", nsmgr);
            XmlNode responseFormatNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:AlgorithmParameters/ns:ResponseFormat", nsmgr);
            XmlNode suiteNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:AlgorithmParameters/ns:Suite", nsmgr);
            XmlNode startNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Policy/ns:StartDate", nsmgr);
            XmlNode expiryNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Policy/ns:ExpiryDate", nsmgr);
            XmlNode algorithmNode = hardTokenNode.SelectSingleNode("./ns:Key", nsmgr);

            Logger.Trace("Checking nodes");
            // Only these four items are required: ResponseFormat with a Length attribute, Key with
            // an Algorithm attribute, SerialNo and Secret. They are checked before any of them is
            // dereferenced below.
            ImportUtils.CheckNotNull(responseFormatNode, "tokenResponseFormat");
            ImportUtils.CheckNotNull(responseFormatNode.Attributes, "tokenResponseFormat.Attributes");
            ImportUtils.CheckNotNull(responseFormatNode.Attributes["Length"], "tokenResponseFormat - Length");
            ImportUtils.CheckNotNull(algorithmNode, "tokenAlgorithm");
            ImportUtils.CheckNotNull(algorithmNode.Attributes, "tokenAlgorithm.Attributes");
            ImportUtils.CheckNotNull(algorithmNode.Attributes["Algorithm"], "tokenAlgorithm - Algorithm");
            ImportUtils.CheckNotNull(serialNoNode, "tokenId");
            ImportUtils.CheckNotNull(sharedSecretNode, "tokenSharedSecret");

            XmlAttribute otpLengthAttribute = responseFormatNode.Attributes["Length"];
            string algorithmAttribute = algorithmNode.Attributes["Algorithm"].InnerText;

            // suite not required
            HashAlgorithmType hashAlgorithm = HashAlgorithmType.NotSpecified;
            // Suite is optional. When it is absent or empty, the hash algorithm stays
            // NotSpecified.
            if (suiteNode != null && !string.IsNullOrEmpty(suiteNode.InnerText))
            {
                hashAlgorithm = ParseSuiteToHashAlgorithm(suiteNode.InnerText);
            }
            else
            {
                Logger.Trace("Hash algorithm not defined, using not specified");
            }

            string manufacturer = null;
            if (manufacturerNode != null)
            {
                manufacturer = manufacturerNode.InnerText;
            }
            // An empty Manufacturer element gets the same "Undefined" default as a missing one;
            // Issuer below works the same way.
            if (string.IsNullOrEmpty(manufacturer))
            {
                Logger.Trace("Manufacturer not defined, using default");
                manufacturer = "Undefined";
            }

            string issuer = null;
            if (issuerNode != null)
            {
                issuer = issuerNode.InnerText;
            }
            if (string.IsNullOrEmpty(issuer))
            {
                Logger.Trace("Issuer not defined, using default");
                issuer = "Undefined";
            }

            // policy
            DateTime startDate = PskcImporterConstants.DefaultStartDate;
            if (startNode != null)
            {
                // The pattern allows only whole seconds followed by a literal Z. A value with
                // fractional seconds or a numeric offset throws, and the package is dropped.
                startDate = DateTime.ParseExact(startNode.InnerText, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal); // Z as globally-defined year-month-dayThour:minute:second
            }
            else
            {
                Logger.Trace("Start date not found, using default");
            }
            DateTime expiryDate = PskcImporterConstants.DefaultExpiryDate;
            if (expiryNode != null)
            {
                expiryDate = DateTime.ParseExact(expiryNode.InnerText, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal); // Z as globally-defined year-month-dayThour:minute:second
            }
            else
            {
                Logger.Trace("Expiry date not found, using default");
            }

            // The algorithm URI selects the token type. Any value not in either list ends up in
            // the final else branch.
            if (HotpKeyAlgorithmValues.Contains(algorithmAttribute))
            {
                // A missing Counter gives 0, because GetNodeValue then calls the plain converter
                // with the default.
                XmlNode counterNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:Counter", nsmgr);
                
                return new HOTPHardTokenData
                {
                    SerialNumber = serialNoNode.InnerText,
                    Manufacturer = manufacturer,
                    SharedSecret = GetNodeValue<byte[]>(null, sharedSecretNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertSharedSecret_Plain, ImportUtils.ConvertSharedSecret_Decrypted),
                    Issuer = issuer,
                    OTPLength = Convert.ToInt32(otpLengthAttribute.InnerText),
                    HashAlgorithm = hashAlgorithm,
                    StartDate = startDate,
                    ExpiryDate = expiryDate,
                    Counter = GetNodeValue<long>(0, counterNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted)
                };
            }
            else if (TotpKeyAlgorithmValues.Contains(algorithmAttribute))
            {
                XmlNode timeIntervalNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:TimeInterval", nsmgr);
                XmlNode timeDriftNode = hardTokenNode.SelectSingleNode("./ns:Key/ns:Data/ns:TimeDrift", nsmgr);
                // TimeInterval defaults to 30 when the node is absent.
                long timeIntervalSeconds = GetNodeValue<long>(30, timeIntervalNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted);
                // TimeDrift is read as a count of intervals and stored in seconds. For example, a
                // drift of 2 with a 30-second interval gives 60.
                long timeDriftSeconds = GetNodeValue<long>(0, timeDriftNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted) * timeIntervalSeconds;
                // A zero or negative interval is rejected, so the package is dropped.
                if (timeIntervalSeconds < 1)
                {
                    throw new Exception("Invalid time interval");
                }

                return new TOTPHardTokenData
                {
                    SerialNumber = serialNoNode.InnerText,
                    Manufacturer = manufacturer,
                    SharedSecret = GetNodeValue<byte[]>(null, sharedSecretNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertSharedSecret_Plain, ImportUtils.ConvertSharedSecret_Decrypted),
                    Issuer = issuer,
                    OTPLength = Convert.ToInt32(otpLengthAttribute.InnerText),
                    HashAlgorithm = hashAlgorithm,
                    StartDate = startDate,
                    ExpiryDate = expiryDate,
                    TimeIntervalSeconds = timeIntervalSeconds,
                    TimeDriftSeconds = timeDriftSeconds
                };
            }
            else
            {
                // An unrecognised algorithm is logged and thrown, and the caller skips the
                // package.
                Logger.Warn("Unknown algorithm: {0}", algorithmAttribute);
                throw new Exception("Unknown algorithm");
            }
        }

        /// <summary>
        /// Matches exactly and case-sensitively. Any other value, such as "HMAC-SHA224" or
        /// "hmac-sha1", is logged as unknown and maps to NotSpecified.
        /// </summary>
        private static HashAlgorithmType ParseSuiteToHashAlgorithm(string suite)
        {
            if (string.IsNullOrWhiteSpace(suite))
            {
                Logger.Trace("Suite is null or empty, returning NotSpecified");
                return HashAlgorithmType.NotSpecified;
            }

            switch (suite)
            {
                case "HMAC-SHA1":
                    Logger.Trace("Suite '{0}' mapped to SHA1", suite);
                    return HashAlgorithmType.SHA1;
                case "HMAC-SHA256":
                    Logger.Trace("Suite '{0}' mapped to SHA256", suite);
                    return HashAlgorithmType.SHA256;
                case "HMAC-SHA512":
                    Logger.Trace("Suite '{0}' mapped to SHA512", suite);
                    return HashAlgorithmType.SHA512;
                default:
                    Logger.Warn("Unknown Suite value '{0}', returning NotSpecified", suite);
                    return HashAlgorithmType.NotSpecified;
            }
        }

        /// <summary>
        /// Has three outcomes: null when the root has no EncryptionKey; an instance with no key
        /// when the password is empty; otherwise an instance whose key is either derived with
        /// PBKDF2 or built directly from the password text.
        /// </summary>
        private static GlobalEncryptionParams GetGlobalEncryptionParams(XmlDocument document, string password)
        {
            Logger.Trace("Getting global encryption params");
            // Looks only at direct children of the root, matched by local name.
            XmlElement encryptionKeyNode = GetChild(document.DocumentElement, "EncryptionKey");
            if (encryptionKeyNode == null)
            {
                Logger.Trace("EncryptionKey not found, assuming no encryption");
                return null;
            }

            if (string.IsNullOrEmpty(password))
            {
                Logger.Trace("Password not provided, encryption params will not contain key");
                // Plain values can still be read later, but any encrypted value makes
                // DecryptXmlNode throw.
                return new GlobalEncryptionParams(); // no password was supplied - value nodes will have to specify key
            }

            GlobalEncryptionParams encParams = new GlobalEncryptionParams();

            XmlElement derivedKeyNode = GetChild(encryptionKeyNode, "DerivedKey");
            if (derivedKeyNode != null)
            {
                Logger.Trace("Deriving key");
                XmlElement kdmNode = GetChild(derivedKeyNode, "KeyDerivationMethod");
                ImportUtils.CheckNotNull(kdmNode, "KeyDerivationMethod");
                string kdmAlgorithm = kdmNode.Attributes["Algorithm"].InnerText;
                // Only the PKCS #5 v2.0 PBKDF2 URI is accepted; any other derivation method
                // throws.
                if (kdmAlgorithm != "http://www.rsasecurity.com/rsalabs/pkcs/schemas/pkcs-5v2-0#pbkdf2")
                {
                    Logger.Error("Unknown key derivation algorithm: {0}", kdmAlgorithm);
                    throw new Exception("Unknown key derivation algorithm"); // should not happen
                }

                XmlElement pbkdf2ParamsNode = GetChildAndCheck(kdmNode, "PBKDF2-params");

                // salt
                XmlElement saltNode = GetChildAndCheck(pbkdf2ParamsNode, "Salt");
                XmlElement saltValueNode = GetChildAndCheck(saltNode, "Specified");

                // iteration count
                XmlElement iterationCountNode = GetChildAndCheck(pbkdf2ParamsNode, "IterationCount");

                // key length
                XmlElement keyLengthNode = GetChildAndCheck(pbkdf2ParamsNode, "KeyLength");

                Pkcs5S2ParametersGenerator generator = null;

                // length of derived key, in bits (!)
                int derivedKeyLen = int.Parse(keyLengthNode.InnerText) * 8;
                // up for algorithm to use
                XmlElement prfNode = GetChild(pbkdf2ParamsNode, "PRF");
                string prfAlgorithm = prfNode != null ? prfNode.GetAttribute("Algorithm") : string.Empty;
                // The PRF is chosen by URI suffix. A missing PRF or any other suffix uses the
                // parameterless generator, whose digest is SHA-1.
                if (prfAlgorithm.EndsWith("#hmac-sha512", StringComparison.Ordinal))
                {
                    generator = new Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha512Digest());
                }
                else if (prfAlgorithm.EndsWith("#hmac-sha256", StringComparison.Ordinal))
                {
                    generator = new Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
                }
                else
                {
                    generator = new Pkcs5S2ParametersGenerator();
                }

                // values
                byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(password);
                byte[] saltBytes = Convert.FromBase64String(saltValueNode.InnerText);
                int iterations = Convert.ToInt32(iterationCountNode.InnerText);                

                generator.Init(pwdBytes, saltBytes, iterations);
                encParams.Key = (KeyParameter)generator.GenerateDerivedParameters(derivedKeyLen);
            }
            else
            {
                Logger.Trace("Derived key not found, assuming directly provided key");
                // Without DerivedKey, the password string itself is turned into key bytes by
                // EncryptionUtils.KeyStringToBytes.
                encParams.Key = new KeyParameter(EncryptionUtils.KeyStringToBytes(password, 16));
            }
            // This throws if Key is still null; both branches above set it.
            Logger.Trace("Key length: {0}", encParams.Key.GetKey().Length);
            return encParams;
        }

        /// <summary>
        /// Returns null when the document has no MACMethod or no key is available. Values are then
        /// decrypted without any MAC check.
        /// </summary>
        private static GlobalDigestParams GetGlobalDigestParams(XmlDocument document, GlobalEncryptionParams encryptionParams)
        {
            Logger.Trace("Getting global digest params");
            XmlElement macMethodNode = GetChild(document.DocumentElement, "MACMethod");
            if (macMethodNode == null)
            {
                Logger.Trace("MACMethod not found, assuming no digest");
                return null;
            }

            // With no password there is no key to decrypt MACKey, so MAC checking is turned off
            // rather than failing.
            if (encryptionParams.Key == null)
            {
                // password not supplied -> digest key is encrypted -> cannot get digest params
                Logger.Warn("Unknown encryption key - will not get digest params (values has will not be checked)");
                return null;
            }

            GlobalDigestParams digestParams = new GlobalDigestParams();
            digestParams.Algorithm = DigestAlgorithmUriToAlgorithm(macMethodNode.Attributes["Algorithm"].InnerText);
            // MACKey itself is decrypted without a MAC check, since null digest params and a null
            // expected MAC are passed.
            digestParams.Key = DecryptXmlNode(GetChildAndCheck(macMethodNode, "MACKey"), encryptionParams, null, null);
            return digestParams;
        }

        /// <summary>
        /// Reads a PSKC value element in one of three ways. A missing node passes an empty string
        /// and the default to the plain converter. A PlainValue child passes its text to the plain
        /// converter. An EncryptedValue child is MAC-checked where possible, decrypted, and passed
        /// to the decrypted converter. A node with neither child throws.
        /// </summary>
        private static T GetNodeValue<T>(T defaultValue, XmlNode dataNode, XmlNamespaceManager nsmgr, GlobalEncryptionParams encryptionParams, GlobalDigestParams digestParams, Func<string, T, T> plainValueConverter, Func<byte[], T, T> decryptedValueConverter)
        {
            if (dataNode == null)
            {
                Logger.Trace("Node does not exist, returning empty value");
                // The converter decides what an empty string means; for the numeric converters,
                // the default (for example 0 or 30) is passed along for this case.
                return plainValueConverter(string.Empty, defaultValue);
            }

            Logger.Trace("Getting node value: {0}", dataNode.Name);

            XmlElement plainValueNode = GetChild(dataNode, "PlainValue");
            if (plainValueNode != null)
            {
                Logger.Trace("Plain value found");
                return plainValueConverter(plainValueNode.InnerText, defaultValue);
            }

            XmlElement encryptedValueNode = GetChild(dataNode, "EncryptedValue");
            if (encryptedValueNode != null)
            {
                Logger.Trace("Encrypted value found");
                byte[] expectedMac = null;
                // The MAC is checked only when MAC params exist and the element has a ValueMAC
                // child; otherwise the value is decrypted unchecked.
                if (digestParams != null)
                {
                    XmlElement macNode = GetChild(dataNode, "ValueMAC");
                    if (macNode != null)
                    {
                        expectedMac = Convert.FromBase64String(macNode.InnerText);
                    }
                }

                byte[] value = DecryptXmlNode(encryptedValueNode, encryptionParams, digestParams, expectedMac);
                return decryptedValueConverter(value, defaultValue);
            }

            // A present element with neither PlainValue nor EncryptedValue is an error, which
            // drops the package.
            throw new Exception("Value not found for: " + dataNode);
        }

        /// <summary>
        /// Decodes CipherData/CipherValue from Base64, optionally checks its MAC, and decrypts it
        /// with the document-wide key using the algorithm named by EncryptionMethod.
        /// </summary>
        private static byte[] DecryptXmlNode(XmlElement element, GlobalEncryptionParams encryptionParams, GlobalDigestParams digestParams, byte[] expectedMac)
        {
            Logger.Trace("Decrypting XML node");
            if (encryptionParams.Key == null)
            {
                throw new WELVALIA.Services.Interfaces.Exceptions.WelvaliaException("PSKC password was not provided");
            }

            string encUri = GetChildAndCheck(element, "EncryptionMethod").Attributes["Algorithm"].InnerText;
            string algorithm = EncryptionAlgorithmUriToAlgorithm(encUri);
            Logger.Trace("Encryption algorithm: {0}", algorithm);
            EncryptionUtils.EncryptionAlgorithmParams encAlgorithm = EncryptionUtils.ParseEncryptionAlgorithm(algorithm);

            string valueString = GetChildAndCheck(GetChildAndCheck(element, "CipherData"), "CipherValue").InnerText;
            byte[] value = Convert.FromBase64String(valueString);

            // The MAC is computed over the Base64-decoded ciphertext, before decryption, and
            // compared byte by byte with the expected value.
            if (expectedMac != null)
            {
                byte[] actualMac = EncryptionUtils.Hash(value, digestParams.Key, digestParams.Algorithm);
                if (!expectedMac.SequenceEqual(actualMac))
                {
                    Logger.Error("Invalid value hash");
                    throw new Exception("Invalid value hash");
                }
            }

            return EncryptionUtils.Decrypt(value, encAlgorithm.Algorithm, encAlgorithm.Mode, encryptionParams.Key, null);
        }

        /// <summary>
        /// Maps XML-DSig HMAC URIs exactly to the algorithm names passed to EncryptionUtils.Hash;
        /// any other URI throws.
        /// </summary>
        private static string DigestAlgorithmUriToAlgorithm(string uri)
        {
            if (uri == "http://www.w3.org/2000/09/xmldsig#hmac-sha1") return "HMAC-SHA1";
            if (uri == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224") return "HMAC-SHA224";
            if (uri == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256") return "HMAC-SHA256";
            if (uri == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384") return "HMAC-SHA384";
            if (uri == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512") return "HMAC-SHA512";
            if (uri == "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160") return "HMAC-RIPEMD160";
            throw new Exception("Unknown digest algorithm URI: " + uri);
        }

        /// <summary>
        /// Only the three AES-CBC URIs are recognised; any other URI throws.
        /// </summary>
        private static string EncryptionAlgorithmUriToAlgorithm(string uri)
        {
            if (uri == "http://www.w3.org/2001/04/xmlenc#aes128-cbc") return "AES128-CBC";
            if (uri == "http://www.w3.org/2001/04/xmlenc#aes192-cbc") return "AES192-CBC";
            if (uri == "http://www.w3.org/2001/04/xmlenc#aes256-cbc") return "AES256-CBC";
            throw new Exception("Unknown digest algorithm URI: " + uri);
        }

        /// <summary>
        /// Same as GetChild, but a missing child is reported through ImportUtils.CheckNotNull,
        /// using the element name as the label.
        /// </summary>
        private static XmlElement GetChildAndCheck(XmlNode parent, string name)
        {
            XmlElement child = GetChild(parent, name);
            ImportUtils.CheckNotNull(child, name);
            return child;
        }

        /// <summary>
        /// Searches only direct element children and compares local names, so the namespace prefix
        /// is ignored. It returns null when there is no match and throws when more than one child
        /// matches, so a document cannot supply two candidates for the same element.
        /// </summary>
        private static XmlElement GetChild(XmlNode parent, string name)
        {
            Logger.Trace("Getting child {0} of {1}", name, parent.Name);
            XmlElement child = null;
            foreach (var node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == name) // name -> ignore namespace
                {
                    if (child != null)
                    {
                        throw new Exception("Multiple child nodes found: " + name);
                    }
                    child = element;
                }
            }

            return child;
        }
    }
}
