/*
 * Reads, edits and writes an app.config XML file, keeping settings as add elements with key and
 * value attributes under configuration/appSettings. The constructor loads the file, or starts a
 * document holding only an XML declaration when the file is missing or cannot be parsed. Unless
 * read-only, it also makes sure configuration/runtime carries a generatePublisherEvidence element.
 * Set and GetOrNull work on that in-memory document, and only Set creates missing parent elements.
 * Nothing reaches the disk until Save or CreateIfNotExists is called. WasChanged reports whether
 * the constructor or any Set call altered the document after it was loaded.
 */
using System;
using System.IO;
using System.Xml;

using WELVALIA.Constants;

using NLog;

namespace WELVALIA.Utilities {

    public class AppConfig {

        private readonly string path;
        private readonly XmlDocument doc;
        private readonly bool backup;
        /// <summary>
        /// Set by Set and by the generatePublisherEvidence step; Save does not clear it, so it
        /// stays true after the document is written.
        /// </summary>
        private bool wasChanged;

        /// <summary>
        /// readOnly: the constructor only reads, so the loaded document is left as it is in the
        /// file (Set and Save still work). backup: Save first copies an existing file to
        /// path + ".bak".
        /// </summary>
        public AppConfig(string path, bool readOnly = false, bool backup = false) {
            this.path = path;
            this.backup = backup;
            bool loadedExisting = false;
            try {
                doc = new XmlDocument();
                if (File.Exists(path)) {
                    Logger.Trace("Loading existing app.config: {0}", path);
                    doc.Load(path);
                    loadedExisting = true;
                }
            } catch (Exception e) {
                Logger.ErrorException("Unable to load existing app.config, maybe it was corrupted (we will skip loading this file and create a new file).", e);
            }
            // Reached both for a missing file and for a file that failed to parse; the unreadable
            // content is dropped, and the next Save overwrites it after copying it to the .bak
            // file when backup is on.
            if (!loadedExisting) {
                Logger.Trace("Creating new app.config, which can be later saved to: {0}", path);
                doc = new XmlDocument();
                XmlNode docNode = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(docNode);
            }
            // Runs on every load that is not read-only, so a file without the setting is marked as
            // changed even when no Set call follows.
            if (!readOnly) {
                SetGeneratePublisherEvidenceIfNotSet();
            }
        }

        // Workaround for CONFINST-1961
        private void SetGeneratePublisherEvidenceIfNotSet() {
            // Creates configuration and runtime when they are absent; a newly created runtime has
            // no children, so in that case the element is always added and wasChanged set.
            XmlNode configRoot = XmlGetChildEnsureExists(doc, "configuration");
            XmlNode runtime = XmlGetChildEnsureExists(configRoot, "runtime");
            bool foundGeneratePublisherEvidence = false;

            // Only the element's presence is checked, so an existing generatePublisherEvidence
            // keeps whatever enabled value it has.
            foreach(var child in runtime) {
                var xmlElem = child as XmlElement;
                if (xmlElem != null && xmlElem.Name == "generatePublisherEvidence") {
                    Logger.Trace("generatePublisherEvidence setting found");
                    foundGeneratePublisherEvidence = true;
                    break;
                }
            }

            if (!foundGeneratePublisherEvidence) {
                Logger.Trace("generatePublisherEvidence setting not found, setting to false");
                // Create new generatePublisherEvidence, append to runtime
                var generatePublisherEvidence = doc.CreateElement("generatePublisherEvidence");
                var enabledAttribute = doc.CreateAttribute("enabled");
                enabledAttribute.Value = "false";
                generatePublisherEvidence.Attributes.Append(enabledAttribute);
                runtime.AppendChild(generatePublisherEvidence);
                wasChanged = true;
            }
        }

        public bool WasChanged() {
            return this.wasChanged;
        }

        /// <summary>
        /// Saves the document when the file does not exist yet. Returns true when it was created.
        /// </summary>
        public bool CreateIfNotExists() {
            // An existing file is left untouched even when the document differs from it, such as
            // after Set calls or the generatePublisherEvidence addition.
            if (File.Exists(path)) {
                return false;
            }
            Logger.Trace("Creating app.config: {0}", path);
            Save();
            return true;
        }

        public void Save() {
            Logger.Trace("Saving app.config to: {0}", path);
            // The parent directory is created first so that saving to a folder that does not exist
            // yet does not fail.
            string parentDir = Directory.GetParent(path).FullName;
            if (!Directory.Exists(parentDir)) {
                Directory.CreateDirectory(parentDir);
            }
            // The copy overwrites any earlier .bak, so only the file as it was before the latest
            // Save is kept.
            if (backup && File.Exists(path)) {
                Logger.Trace("Backing up app.config to: {0}.bak", path);
                File.Copy(path, path + ".bak", true);
            }
            MemoryStream memStream = new MemoryStream();
            doc.Save(memStream);
            byte[] xmlBytes = memStream.ToArray();

            //skip BOM if present, see http://stackoverflow.com/questions/3002682/why-does-xmldocument-save-prepend-with-with-the-xml-declaration
            if (xmlBytes.Length >= 3 && xmlBytes[0] == 0xef && xmlBytes[1] == 0xbb && xmlBytes[2] == 0xbf) {
                byte[] savedBytes = new byte[xmlBytes.Length - 3];
                Array.Copy(xmlBytes, 3, savedBytes, 0, xmlBytes.Length - 3);
                xmlBytes = savedBytes;
            }
            File.WriteAllBytes(path, xmlBytes);
        }

        /// <summary>
        /// Decides whether trace logging shows a value or masks it as "***".
        /// </summary>
        private bool IsSecured(string key) {
            return ProductConfigKeys.IsSecured(key);
        }

        public void Set(string key, string value) {
            Logger.Trace("Setting app.config value: {0} = {1}", key, IsSecured(key) ? "***" : value);
            // Writing to a missing section creates configuration and appSettings, so Set works on
            // a freshly created document.
            XmlNode configRoot = XmlGetChildEnsureExists(doc, "configuration");
            XmlNode appSettings = XmlGetChildEnsureExists(configRoot, "appSettings");
            //delete previous element
            foreach (XmlNode child in appSettings) {
                XmlElement addElem = child as XmlElement;
                if (addElem != null) {
                    var keyAttribute = addElem.Attributes["key"];
                    if (keyAttribute != null) {
                        string elemKey = keyAttribute.Value;
                        if (elemKey != null && String.Equals(elemKey, key, StringComparison.OrdinalIgnoreCase)) {
                            Logger.Trace("Removing previous app.config value: {0}", key);
                            appSettings.RemoveChild(child);
                        }
                    }
                }
            }
            //create new element
            XmlElement addNode = doc.CreateElement("add");
            var keyAttribute1 = doc.CreateAttribute("key");
            keyAttribute1.Value = key;
            addNode.Attributes.Append(keyAttribute1);

            var valueAttribute = doc.CreateAttribute("value");
            valueAttribute.Value = value;
            addNode.Attributes.Append(valueAttribute);
            appSettings.AppendChild(addNode);
            // Marked even when the new value equals the old one.
            wasChanged = true;
        }

        /// <summary>
        /// Unlike Set, the lookup never creates elements, so reading leaves both the document and
        /// WasChanged as they were.
        /// </summary>
        public string GetOrNull(string key) {
            Logger.Trace("Getting app.config value: {0}", key);
            var configRoot = doc["configuration"];
            if (configRoot == null) {
                Logger.Trace("Could not find app.config value, configuration node missing: {0}", key);
                return null;
            }
            var appSettings = configRoot["appSettings"];
            if (appSettings == null) {
                Logger.Trace("Could not find app.config value, appSettings node missing: {0}", key);
                return null;
            }
            // The first case-insensitive key match that has a value attribute wins; a matching add
            // without a value is skipped and the search goes on, and null means no such entry was
            // found.
            foreach (var child in appSettings) {
                XmlElement addElem = child as XmlElement;
                if (addElem != null) {
                    var keyAttribute = addElem.Attributes["key"];
                    if (keyAttribute != null) {
                        string elemKey = keyAttribute.Value;
                        if (elemKey != null && String.Equals(elemKey, key, StringComparison.OrdinalIgnoreCase)) {
                            var valueAttribute = addElem.Attributes["value"];
                            if (valueAttribute != null) {
                                Logger.Trace("Found app.config value: {0} = {1}", key, IsSecured(key) ? "***" : valueAttribute.Value); ;
                                return valueAttribute.Value;
                            }
                        }
                    }
                }
            }
            Logger.Trace("Could not find app.config value: {0}", key);
            return null;
        }

        private XmlNode XmlGetChildEnsureExists(XmlNode current, string name) {
            // The indexer returns the first child element with that name, so when a section
            // appears twice only the first is read or written.
            XmlNode child = current[name];
            if (child == null) {
                // New elements are created from doc because a node can only be appended within the
                // document that created it.
                child = current.AppendChild(doc.CreateElement(name));
            }
            return child;
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
