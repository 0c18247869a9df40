/*
 * Reads token-provisioning XML in either of two container namespaces and returns one HOTP or TOTP
 * token record per Device element. ParsePskcDocument binds the prefix "ns" to the detected
 * namespace. It builds the decryption key and digest algorithm once from the root element and the
 * password. It then hands these shared settings to ParseHardTokenNode for every device. Encrypted
 * values are decrypted and checked against a keyed digest in GetNodeValue. A device that fails to
 * parse is logged and skipped, and duplicates are removed before returning.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Utilities.Encoders;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using NLog;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace WELVALIA.Core.HardTokens.Import
{
    /// <summary>
    /// Implements parsing for Pre-Shared Key Container, RFC 6030.
    /// </summary>
    public class PskcImporter_NonStandard
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Xml Constants
        // ReSharper disable InconsistentNaming

        /// <summary>
        /// Standard 2006/10
        /// </summary>
        public const string PskcNamespaceUri = "http://www.openauthentication.org/OATH/2006/10/PSKC";

        /// <summary>
        /// This implementation
        /// </summary>
        public const string PskcNamespaceUriOther = "urn:ietf:params:xml:ns:keyprov:container";

        #endregion

        #region Parsing helpers

        /// <summary>
        /// Internal class used for keeping encryption parameters together
        /// </summary>
        private class GlobalEncryptionParams
        {
            /// <summary>
            /// Algorithm name as returned by EncryptionUtils.ParseEncryptionAlgorithm; it selects
            /// the cipher in Decrypt and the key size in GetKeySize.
            /// </summary>
            public string Algorithm;
            public CipherMode Mode;
            /// <summary>
            /// Read from the base64 IV element under EncryptionMethod; in the PBE branch its byte
            /// length is also passed as the IV size to the key generator.
            /// </summary>
            public byte[] IV;
            /// <summary>
            /// Either derived from the password or built directly from it; its raw bytes also key
            /// the digest check in GetNodeValue.
            /// </summary>
            public KeyParameter Key;
        }

        /// <summary>
        /// Internal class used for keeping digest parameters together
        /// </summary>
        private class GlobalDigestParams
        {
            /// <summary>
            /// Taken verbatim from the DigestMethod algorithm attribute and passed to
            /// EncryptionUtils.Hash.
            /// </summary>
            public string Algorithm;
        }

        #endregion

        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Parses given XML document, returning a list of hard tokens found within.
        /// </summary>
        /// <param name="document">Pre-loaded XML document.</param>
        /// <param name="password">Password used to decrypt the token.</param>
        public IList<HardTokenData> ParsePskcDocument(XmlDocument document, string password)
        {
            Logger.Trace("Preparing namespace manager");
            var nsmgr = new XmlNamespaceManager(document.NameTable);
            // Only the unprefixed xmlns attribute of the root is inspected. A root that declares
            // the container namespace under a prefix, or declares nothing, falls back to the
            // 2006/10 URI.
            var xmlnsAttribute = document.DocumentElement.Attributes["xmlns"];
            var nsAlias = PskcNamespaceUri;
            if (xmlnsAttribute != null && xmlnsAttribute.InnerText == PskcNamespaceUriOther)
                nsAlias = PskcNamespaceUriOther;
            Logger.Trace("Default namespace: {0}", nsAlias);
            // Every XPath in this class uses the "ns" prefix, so this binding must exist before
            // any lookup below.
            nsmgr.AddNamespace("ns", nsAlias);

            Logger.Trace("Preparing global params");
            // Runs once, before any device is read. A missing password when encryption is declared
            // throws here and aborts the whole import, rather than skipping a single device.
            var encryptionParams = GetGlobalEncryptionParams(document, nsmgr, password);
            var digestParams = GetGlobalDigestParams(document, nsmgr);

            // Matches Device elements at any depth by local name and the chosen namespace, not
            // only direct children of the root.
            var deviceNodes = document.GetElementsByTagName("Device", nsAlias);
            Logger.Trace("Devices count: {0}", deviceNodes.Count);

            var hardTokens = new List<HardTokenData>();
            for (int i = 0; i < deviceNodes.Count; i++)
            {
                Logger.Trace("Processing hard token node: {0}", i);
                // Any exception from one device, including missing nodes, bad numbers or a digest
                // mismatch, is logged here. The loop continues, so the result can be shorter than
                // the device count, or empty.
                try
                {
                    var hardTokenData = this.ParseHardTokenNode(deviceNodes[i], nsmgr, encryptionParams, digestParams);
                    hardTokens.Add(hardTokenData);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error while processing hard token node {0}.", i);
                }
            }
            Logger.Trace("Hard tokens count: {0}", hardTokens.Count);
            // Distinct keeps the first occurrence of each group that DistinctTokenComparer treats
            // as equal, preserving document order.
            var uniqueHardTokens = hardTokens.Distinct(new DistinctTokenComparer()).ToList();
            Logger.Trace("Unique hard tokens count: {0}", uniqueHardTokens.Count);

            return uniqueHardTokens;
        }

        /// <summary>
        /// Parses a single &quot;device&quot; node creating a new hard token.
        /// </summary>
        /// <param name="hardTokenNode">The "device" node to parse to a hard token.</param>
        /// <param name="nsmgr">The default XML namespace manager.</param>
        /// <param name="encryptionParams">The global encryption parameters.</param>
        /// <param name="digestParams">The global digest parameters.</param>
        /// <returns>New hard token.</returns>
        /// <exception cref="WelvaliaException">Node is invalid.</exception>
        private HardTokenData ParseHardTokenNode(XmlNode hardTokenNode,
            XmlNamespaceManager nsmgr,
            GlobalEncryptionParams encryptionParams,
            GlobalDigestParams digestParams)
        {
            // Basic device nodes
            Logger.Trace("Getting nodes");
            // DeviceId and its SerialNo child are required. They are checked through
            // ImportUtils.CheckNotNull, and anything thrown there ends up in the per-device catch
            // of ParsePskcDocument.
            var deviceIdNode = hardTokenNode.SelectSingleNode("./ns:DeviceId", nsmgr);
            ImportUtils.CheckNotNull(deviceIdNode, "deviceId");

            var tokenIdNode = deviceIdNode.SelectSingleNode("./ns:SerialNo", nsmgr);
            ImportUtils.CheckNotNull(tokenIdNode, "tokenId");

            // Manufacturer and Expiry are optional; defaults are applied further down.
            var manufacturerNode = deviceIdNode.SelectSingleNode("./ns:Manufacturer", nsmgr);

            // Expiration
            var expiryNode = deviceIdNode.SelectSingleNode("./ns:Expiry", nsmgr);

            // Secret node
            var secretNode = hardTokenNode.SelectSingleNode("./ns:Secret", nsmgr);
            // Accepts either element name for the key material, trying Secret first.
            if (secretNode == null)
            {
                Logger.Trace("Secret not found, trying Key");
                secretNode = hardTokenNode.SelectSingleNode("./ns:Key", nsmgr);
            }
            ImportUtils.CheckNotNull(secretNode, "secret");

            // The secret must be a Data element named exactly SECRET; unlike the time settings, no
            // spelling variants are tried.
            var dataSecretNode = secretNode.SelectSingleNode("./ns:Data[@Name='SECRET']", nsmgr);
            ImportUtils.CheckNotNull(dataSecretNode, "dataSecret");

            var issuerNode = secretNode.SelectSingleNode("./ns:Issuer", nsmgr);

            // Usage node
            var usageNode = secretNode.SelectSingleNode("./ns:Usage", nsmgr);
            ImportUtils.CheckNotNull(usageNode, "usage");

            var algorithmIdNode = usageNode.SelectSingleNode("./ns:AlgorithmIdentifier", nsmgr);
            int otpLength;
            // The OTP length comes from AlgorithmIdentifier/Truncation text when present,
            // otherwise from the length attribute of Usage/ResponseFormat. Convert.ToInt32 throws
            // on non-numeric text.
            if (algorithmIdNode != null)
            {
                var truncationNode = algorithmIdNode.SelectSingleNode("./ns:Truncation", nsmgr);
                ImportUtils.CheckNotNull(truncationNode, "truncation");
                otpLength = Convert.ToInt32(truncationNode.InnerText);
            }
            else
            {
                Logger.Trace("AlgorithmIdentifier not found, trying ResponseFormat");
                var truncationNode = usageNode.SelectSingleNode("./ns:ResponseFormat", nsmgr);
                ImportUtils.CheckNotNull(truncationNode, "responseFormat");
                otpLength = Convert.ToInt32(truncationNode.Attributes["length"].InnerText);
            }

            // Values
            string manufacturer = null;
            if (manufacturerNode != null)
            {
                manufacturer = manufacturerNode.InnerText;
            }
            // An empty element is treated the same as a missing one and yields "Undefined".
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
            // Same rule as for the manufacturer: missing or empty text yields "Undefined".
            if (string.IsNullOrEmpty(issuer))
            {
                Logger.Trace("Issuer not defined, using default");
                issuer = "Undefined";
            }

            // The start date is never read from the document, so every token gets the default.
            DateTime startDate = PskcImporterConstants.DefaultStartDate;
            Logger.Trace("Using default start date");

            DateTime expiryDate = PskcImporterConstants.DefaultExpiryDate;
            if (expiryNode != null)
            {
                // The text must be exactly day/month/four-digit year with two-digit day and month,
                // or ParseExact throws.
                expiryDate = DateTime.ParseExact(expiryNode.InnerText, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // SpecifyKind only relabels the parsed midnight value as UTC; the clock value is
                // not shifted.
                expiryDate = DateTime.SpecifyKind(expiryDate, DateTimeKind.Utc);
            }
            else
            {
                Logger.Trace("Expiry date not found, using default");
            }

            // hotp or totp

            if (secretNode.Attributes["KeyAlgorithm"]?.Value == "TOTP")
            {
                // Looks the names up through spelling variants, since providers differ in case and
                // separators.
                var timeIntervalNode = GetDataNode_UnknownName(secretNode, nsmgr, "Time_Interval");
                var timeDriftNode = GetDataNode_UnknownName(secretNode, nsmgr, "Time_Drift");
                // If the node is missing or empty, the converter receives an empty string together
                // with the default of 30.
                long timeInterval = GetNodeValue(30L, timeIntervalNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted);
                // Drift is stored in intervals and scaled to seconds. For example, a drift of 2
                // with a 30-second interval gives 60.
                long timeDrift = GetNodeValue(0L, timeDriftNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted) * timeInterval;
                // Checked after the drift product, so a zero or negative interval still reaches
                // this throw. The exception is caught by the device loop.
                if (timeInterval < 1)
                {
                    throw new Exception("Invalid time interval");
                }
                return new TOTPHardTokenData
                {
                    SerialNumber = tokenIdNode.InnerText,
                    Manufacturer = manufacturer,
                    SharedSecret = GetNodeValue<byte[]>(null, dataSecretNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertSharedSecret_Plain, ImportUtils.ConvertSharedSecret_Decrypted),
                    Issuer = issuer,
                    OTPLength = otpLength,
                    StartDate = startDate,
                    ExpiryDate = expiryDate,
                    TimeIntervalSeconds = timeInterval,
                    TimeDriftSeconds = timeDrift
                };
            }

            // Reached for any KeyAlgorithm other than exactly "TOTP", including a missing
            // attribute. A missing COUNTER makes the counter 0.
            var counterNode = secretNode.SelectSingleNode("./ns:Data[@Name='COUNTER']", nsmgr);
            return new HOTPHardTokenData()
            {
                SerialNumber = tokenIdNode.InnerText,
                Manufacturer = manufacturer,
                SharedSecret = GetNodeValue<byte[]>(null, dataSecretNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertSharedSecret_Plain, ImportUtils.ConvertSharedSecret_Decrypted),
                Issuer = issuer,
                OTPLength = otpLength,
                StartDate = startDate,
                ExpiryDate = expiryDate,
                Counter = GetNodeValue(0L, counterNode, nsmgr, encryptionParams, digestParams, ImportUtils.ConvertNumericValue_Plain, ImportUtils.ConvertNumericValue_Decrypted)
            };
        }

        /// <summary>
        /// Builds nine spellings of the template and returns the first Data node whose Name
        /// matches, or null if none does. For "Time_Interval" the order is Time_Interval,
        /// time_interval, TIME_INTERVAL, TimeInterval, timeinterval, TIMEINTERVAL, Time-Interval,
        /// time-interval, TIME-INTERVAL.
        /// </summary>
        private XmlNode GetDataNode_UnknownName(XmlNode parent, XmlNamespaceManager nsmgr, string nameTemplate)
        {
            var possibleNames = new List<string>();
            possibleNames.Add(nameTemplate);
            possibleNames.Add(nameTemplate.ToLowerInvariant());
            possibleNames.Add(nameTemplate.ToUpperInvariant());
            possibleNames.Add(nameTemplate.Replace("_", ""));
            possibleNames.Add(nameTemplate.Replace("_", "").ToLowerInvariant());
            possibleNames.Add(nameTemplate.Replace("_", "").ToUpperInvariant());
            possibleNames.Add(nameTemplate.Replace("_", "-"));
            possibleNames.Add(nameTemplate.Replace("_", "-").ToLowerInvariant());
            possibleNames.Add(nameTemplate.Replace("_", "-").ToUpperInvariant());

            foreach (var name in possibleNames)
            {
                // The name is placed inside a single-quoted XPath literal.
                var node = parent.SelectSingleNode($"./ns:Data[@Name='{name}']", nsmgr);
                if (node != null)
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Retrieves global encryption parameters from the given document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="nsmgr">The namespace manager.</param>
        /// <param name="password">The password.</param>
        /// <returns>Encryption parameters or null if no global encryption is configured.</returns>
        /// <exception cref="WelvaliaException">Document is broken.</exception>
        private static GlobalEncryptionParams GetGlobalEncryptionParams(XmlDocument document, XmlNamespaceManager nsmgr, string password)
        {
            Logger.Trace("Getting global encryption params");
            // Only a direct child of the root is considered; a missing element means values are
            // read as plain text.
            var encryptionNode = document.DocumentElement.SelectSingleNode("./ns:EncryptionMethod", nsmgr);
            if (encryptionNode == null)
            {
                Logger.Trace("EncryptionMethod not found, assuming no encryption");
                return null;
            }
            // The value "None" in any letter case also disables decryption.
            if (encryptionNode.Attributes["algorithm"].InnerText.Equals("None", StringComparison.InvariantCultureIgnoreCase))
            {
                Logger.Trace("Encryption is None");
                return null;
            }

            // Yields the cipher name, the mode and whether the key must be derived from the
            // password.
            var encryptionParams = EncryptionUtils.ParseEncryptionAlgorithm(encryptionNode.Attributes["algorithm"].InnerText);

            // Checked only after the None test, so unencrypted documents need no password.
            if (string.IsNullOrEmpty(password))
            {
                Logger.Error("PSKC password needed, but not provided");
                throw new WelvaliaException("PSKC password was not provided");
            }

            // The IV element is required whenever encryption is declared.
            var iv = Convert.FromBase64String(encryptionNode.SelectSingleNode("./ns:IV", nsmgr).InnerText);

            var result = new GlobalEncryptionParams
            {
                Algorithm = encryptionParams.Algorithm,
                IV = iv,
                Mode = encryptionParams.Mode
            };

            if (encryptionParams.Pbe)
            {
                Logger.Trace("Is PBE, deriving key");
                Pkcs5S2ParametersGenerator generator = null;
                // The key size chooses the digest used for password-based derivation: 512 selects
                // SHA-512, 256 selects SHA-256, and any other size uses the generator's default
                // digest.
                int keySize = EncryptionUtils.GetKeySize(encryptionParams.Algorithm);
                if (keySize == 512)
                {
                    generator = new Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha512Digest());
                }
                else if (keySize == 256)
                {
                    generator = new Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
                }
                else
                {
                    generator = new Pkcs5S2ParametersGenerator();
                }

                // The password is encoded as UTF-8. Salt and iteration count come from PBESalt and
                // PBEIterationCount under EncryptionMethod.
                var passwordBytes = Encoding.UTF8.GetBytes(password);
                var pbeSalt = Convert.FromBase64String(encryptionNode.SelectSingleNode("./ns:PBESalt", nsmgr).InnerText);
                var pbeIterationCount = Convert.ToInt32(encryptionNode.SelectSingleNode("./ns:PBEIterationCount", nsmgr).InnerText);
                generator.Init(passwordBytes, pbeSalt, pbeIterationCount);
                var ivSize = iv.Length;
                // Only the key part of the derived parameters is kept; decryption uses the IV read
                // from the document.
                var derivedParams = (ParametersWithIV)generator.GenerateDerivedParameters(encryptionParams.Algorithm, keySize, ivSize);
                result.Key = (KeyParameter)derivedParams.Parameters;
            }
            else
            {
                Logger.Trace("Derived key not found, assuming directly provided key");
                // The password string itself becomes the key, converted to key-size/8 bytes; for
                // example, a 256-bit cipher needs 32 bytes.
                result.Key = new KeyParameter(EncryptionUtils.KeyStringToBytes(password, EncryptionUtils.GetKeySize(encryptionParams.Algorithm) / 8));
            }

            Logger.Trace("Key length: {0}", result.Key.GetKey().Length);

            return result;
        }

        /// <summary>
        /// Retrieves global digest parameters from the given document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="nsmgr">The namespace manager.</param>
        /// <returns>Digest parameters or null if no digest is configured globally.</returns>
        /// <exception cref="WelvaliaException">Document is broken.</exception>
        private static GlobalDigestParams GetGlobalDigestParams(XmlDocument document, XmlNamespaceManager nsmgr)
        {
            Logger.Trace("Getting global digest params");
            // Only a direct child of the root is used, and its algorithm attribute is taken as is.
            var digestNode = document.DocumentElement.SelectSingleNode("./ns:DigestMethod", nsmgr);
            if (digestNode == null)
            {
                Logger.Trace("DigestMethod not found, assuming no digest");
                return null;
            }
            return new GlobalDigestParams
            {
                Algorithm = digestNode.Attributes["algorithm"].InnerText
            };
        }

        /// <summary>
        /// Gets value for the given node. Handles unencrypted and encrypted values. If the node
        /// is missing, the default value is used.
        /// </summary>
        /// <typeparam name="T">Type of value to retrieve.</typeparam>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="dataNode">The node to get value from.</param>
        /// <param name="nsmgr">Namespace manager.</param>
        /// <param name="encryptionParams">Encryption parameters.</param>
        /// <param name="digestParams">Digest parameters.</param>
        /// <param name="plainValueConverter">Function used to convert plain node value to T.</param>
        /// <param name="decryptedValueConverter">Function used to convert a decrypted byte array to T.</param>
        private static T GetNodeValue<T>(T defaultValue, XmlNode dataNode, XmlNamespaceManager nsmgr, GlobalEncryptionParams encryptionParams, GlobalDigestParams digestParams, Func<string, T, T> plainValueConverter, Func<byte[], T, T> decryptedValueConverter)
        {
            // A missing node or an empty Value both pass an empty string and the default to the
            // plain converter.
            if (dataNode == null)
            {
                Logger.Trace("Node does not exist, using empty string");
                return plainValueConverter("", defaultValue);
            }
            Logger.Trace("Getting node value: {0}", dataNode.Name);
            var valueNode = dataNode.SelectSingleNode("./ns:Value", nsmgr);
            if (valueNode.InnerText.Length == 0)
            {
                Logger.Trace("Value empty, using empty string");
                return plainValueConverter("", defaultValue);
            }
            var valueDigestNode = dataNode.SelectSingleNode("./ns:ValueDigest", nsmgr);
            // The presence of ValueDigest marks a value as encrypted. Without it, the text is
            // returned as plain even when global encryption is configured.
            if (valueDigestNode == null)
            {
                Logger.Trace("Value is not encrypted, returning original value");
                return plainValueConverter(valueNode.InnerText, defaultValue);
            }
            // A ValueDigest with no global encryption is ignored, and the text is treated as
            // plain.
            if (encryptionParams == null)
            {
                Logger.Trace("No encryption used, returning original value");
                return plainValueConverter(valueNode.InnerText, defaultValue);
            }

            // Both the encrypted value and its digest are base64 text.
            var ciphertext = Convert.FromBase64String(valueNode.InnerText);
            var valueDigest = Convert.FromBase64String(valueDigestNode.InnerText);

            var plaintext = EncryptionUtils.Decrypt(ciphertext,
                encryptionParams.Algorithm,
                encryptionParams.Mode,
                encryptionParams.Key,
                encryptionParams.IV);
            // The digest over the decrypted bytes is keyed with the same key used for decryption,
            // using the document-level digest algorithm.
            var calculatedHash = EncryptionUtils.Hash(plaintext, encryptionParams.Key.GetKey(),
                digestParams.Algorithm);

            // A byte-for-byte mismatch rejects the value, and through it the whole device.
            if (!valueDigest.SequenceEqual(calculatedHash))
            {
                Logger.Error("Invalid value hash");
                throw new Exception("Invalid value hash");
            }

            return decryptedValueConverter(plaintext, defaultValue);
        }
    }
}
