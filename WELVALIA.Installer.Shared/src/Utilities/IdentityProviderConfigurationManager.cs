/*
 * Reads and writes single `add` entries under the `appSettings` element that is a direct child of
 * an XML config file's root element. Every call loads the file afresh with whitespace preserved
 * and keeps nothing between calls except the path. `GetSetting` only reads. `SetSetting` finds or
 * creates both the `appSettings` element and the keyed `add` element, using `AppendElement` so new
 * elements are indented to match, and then writes the whole document back to the same path.
 */
using System;
using System.Text;
using System.Xml;
using NLog;

using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class IdentityProviderConfigurationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _webConfigFile;

        public IdentityProviderConfigurationManager(string webConfigFile)
        {
            _webConfigFile = webConfigFile;
        }

        public string GetSetting(string key)
        {
            XmlDocument doc = XmlUtils.CreateSafeXmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(_webConfigFile);

            XmlElement appSettingsElement = null;
            // Element names are compared case-insensitively, and if several `appSettings` children
            // exist, the last one wins because the loop does not stop at a match.
            for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++)
            {
                XmlElement element = doc.DocumentElement.ChildNodes.Item(i) as XmlElement;
                if (element != null && element.LocalName.ToLowerInvariant() == "appsettings")
                {
                    Logger.Trace("appsettings found");
                    appSettingsElement = element;
                }
            }

            if (appSettingsElement != null)
            {
                for (int i = 0; i < appSettingsElement.ChildNodes.Count; i++)
                {
                    XmlElement element = appSettingsElement.ChildNodes.Item(i) as XmlElement;
                    // The key attribute is compared exactly and case-sensitively, and the first
                    // matching `add` element returns.
                    if (element != null && element.LocalName.ToLowerInvariant() == "add" && element.GetAttribute("key") == key)
                    {
                        string value = element.GetAttribute("value");
                        // `GetAttribute` yields an empty string when `value` is missing, so a
                        // missing value and an empty value both come back as null, the same as a
                        // missing key.
                        if (value == "") value = null;
                        return value;
                    }
                }
            }

            return null;
        }

        public void SetSetting(string key, string value)
        {
            XmlDocument doc = XmlUtils.CreateSafeXmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(_webConfigFile);

            XmlElement appSettingsElement = null;
            for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++)
            {
                XmlElement element = doc.DocumentElement.ChildNodes.Item(i) as XmlElement;
                if (element != null && element.LocalName.ToLowerInvariant() == "appsettings")
                {
                    Logger.Trace("appsettings found");
                    appSettingsElement = element;
                }
            }
            if (appSettingsElement == null)
            {
                Logger.Trace("appsettings not found");
                // A new `appSettings` is created with no namespace and gets a two-space indent
                // before it and inside it.
                appSettingsElement = doc.CreateElement("appSettings");
                AppendElement(appSettingsElement, doc.DocumentElement, 2, true);
            }

            XmlElement addElement = null;
            // Unlike `GetSetting`, this loop keeps the last matching `add`, so with duplicate keys
            // the two methods can see different entries.
            for (int i = 0; i < appSettingsElement.ChildNodes.Count; i++)
            {
                XmlElement element = appSettingsElement.ChildNodes.Item(i) as XmlElement;
                if (element != null && element.LocalName.ToLowerInvariant() == "add" && element.GetAttribute("key") == key)
                {
                    Logger.Trace("add found");
                    addElement = element;
                }
            }

            if (addElement == null)
            {
                Logger.Trace("add not found");
                addElement = doc.CreateElement("add");
                AppendElement(addElement, appSettingsElement, 4, false);
            }

            // `key` is set even on a found element, so a found or a new entry ends with identical
            // attributes; a null value is handed to `SetAttribute` as given.
            addElement.SetAttribute("key", key);
            addElement.SetAttribute("value", value);

            doc.Save(_webConfigFile);
        }

        /// <summary>
        /// Puts a newline plus `indent` spaces after the parent's last element child and then the
        /// new element after that whitespace; with indent 4 the text is "\r\n" followed by four
        /// spaces. If the parent has no element children, `InsertAfter` with a null reference
        /// places both at the start of the parent. When `innerIndent` is set, the same whitespace
        /// is also put inside the new element, so its closing tag lines up with its opening tag.
        /// </summary>
        private static void AppendElement(XmlElement element, XmlElement parent, int indent, bool innerIndent)
        {
            XmlElement lastElement = null;
            foreach (object node in parent.ChildNodes)
            {
                if (node is XmlElement)
                    lastElement = node as XmlElement;
            }

            StringBuilder whitespaceSb = new StringBuilder();
            whitespaceSb.Append('\r');
            whitespaceSb.Append('\n');
            for (int i = 0; i < indent; i++)
                whitespaceSb.Append(' ');
            XmlWhitespace whitespace = parent.OwnerDocument.CreateWhitespace(whitespaceSb.ToString());
            parent.InsertAfter(whitespace, lastElement);
            parent.InsertAfter(element, whitespace);
            if (innerIndent)
                element.AppendChild(parent.OwnerDocument.CreateWhitespace(whitespaceSb.ToString()));
        }
    }
}
