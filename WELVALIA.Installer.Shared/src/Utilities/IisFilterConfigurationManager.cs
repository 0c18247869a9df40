/*
 * Edits an IIS web.config to register or unregister a filter module, an optional static-asset
 * handler and its assembly reference. The constructor checks the file, loads it once and records
 * the root element's namespace. Every `Set*`/`Clear*` helper edits that shared in-memory document,
 * and `Activate` or `Deactivate` then saves it in one write. Section paths are resolved through
 * `GetContainer`, which switches between the integrated (`system.webServer`) and classic
 * (`system.web`) sections and prefixes names via `AddNameSpace`. Session-enabling changes are
 * recorded in a side file so that deactivation reverts only what activation changed, and empty
 * placeholder `.aspx` files are created or removed beside the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml;
using NLog;

using WELVALIA.Constants;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class IisFilterConfigurationManager
    {
        /// <summary>
        /// XPath cannot match elements in a default namespace without a prefix, so this prefix is
        /// bound to the config's namespace whenever it has one.
        /// </summary>
        private const string NamespaceKey = "xxeset";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _webConfigFile;
        private readonly bool _integratedPipeline;
        private readonly bool _usesStaticHandler;
        private readonly bool _usesFakeFiles;
        private readonly bool _useSessionEnabling;

        /// <summary>
        /// This is loaded once in the constructor and shared by all methods; edits reach disk only
        /// when `Activate` or `Deactivate` calls `Save`.
        /// </summary>
        private readonly XmlDocument _doc;
        private readonly XmlNamespaceManager _namespaceManager;
        private readonly string _namespace;

        #region  CONSTRUCTOR

        public IisFilterConfigurationManager(string webConfigFile, bool integratedPipeline, bool usesStaticHandler, bool usesFakeFiles, bool useSessionEnabling)
        {
            Logger.Trace("webConfigFile: {0}", webConfigFile);
            Logger.Trace("integratedPipeline: {0}", integratedPipeline);
            Logger.Trace("usesStaticHandler: {0}", usesStaticHandler);
            Logger.Trace("usesFakeFiles: {0}", usesFakeFiles);
            Logger.Trace("useSessionEnabling: {0}", useSessionEnabling);

            // Both checks run before any loading, so a bad path fails here instead of inside
            // `XmlDocument.Load`.
            if (string.IsNullOrEmpty(webConfigFile))
            {
                throw new ArgumentNullException("webConfigFile");
            }

            if (!File.Exists(webConfigFile))
            {
                throw new FileNotFoundException(
                    string.Format("The web.config file '{0}' could not be found.", webConfigFile),
                    webConfigFile);
            }

            _webConfigFile = webConfigFile;
            _integratedPipeline = integratedPipeline;
            _usesStaticHandler = usesStaticHandler;
            _usesFakeFiles = usesFakeFiles;
            _useSessionEnabling = useSessionEnabling;

            _doc = LoadDocument(_webConfigFile);
            _namespaceManager = new XmlNamespaceManager(_doc.NameTable);

            // Matching on `local-name()` finds the root element whether or not it is namespaced;
            // when the config has no xmlns, `NamespaceURI` is empty and no prefix is registered.
            XmlNode systemWebElement = _doc.SelectSingleNode("/*[local-name() = 'configuration']");

            _namespace = systemWebElement.NamespaceURI;

            // Add namespace to namespace manger
            if (!String.IsNullOrEmpty(_namespace))
            {
                _namespaceManager.AddNamespace(NamespaceKey, _namespace);
            }
        }
                 
        #endregion

        #region  PRIVATE MEMBERS
        private string AddNameSpace(string name)
        {
            if (!String.IsNullOrEmpty(_namespace))
            {
                return String.Format("{0}:{1}", NamespaceKey, name);
            }
            else
            {               
                return name;
            }
        }

        private void Backup()
        {
            // The overwrite flag replaces any earlier backup, so the copy reflects the file on
            // disk at the latest activation.
            File.Copy(_webConfigFile, $"{_webConfigFile}.pre-ESETSECAUTH", true);
        }
        #endregion
        #region PUBLIC MEMBERS
        public void Activate()
        {
            Backup();
            // The installer's own assembly version goes into the assembly reference written by
            // `SetAssembly`.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            SetAssembly("WELVALIA.IISFilter", version, "7cbe403b0553565b");
            SetHttpModule("WELVALIA.IISFilter.TwoFactorModule");

            if (_usesStaticHandler)
            {
                SetHttpHandler("AlrilixAssetsHandler", "WELVALIA.IISFilter.Assets.AlrilixHttpHandlerFactory", IISFilterConstants.AssetsHandlerPath);
            }

            if (_useSessionEnabling)
            {
                SetEnableSession();
            }

            // Only one save is made after all edits, and placeholder files are created only after
            // the config is written.
            _doc.Save(_webConfigFile);

            if (_usesFakeFiles)
            {
                CreateFakeFiles();
            }
        }

        public void Deactivate()
        {
            // Unlike `Activate`, this path takes no backup before saving.
            ClearHttpModule("WELVALIA.IISFilter.TwoFactorModule");
            if (_usesStaticHandler)
            {
                ClearHttpHandler("AlrilixAssetsHandler");
            }
            ClearAssembly("WELVALIA.IISFilter");
            if (_useSessionEnabling)
            {
                RevertEnableSession();
            }

            _doc.Save(_webConfigFile);

            if (_usesFakeFiles)
            {
                DeleteFakeFiles();
            }
        }

        private static XmlDocument LoadDocument(string filename)
        {
            XmlDocument doc = XmlUtils.CreateSafeXmlDocument();
            // Preserving whitespace keeps the file's existing layout when it is saved back.
            doc.PreserveWhitespace = true;
            doc.Load(filename);
            return doc;
        }

        private void SetHttpModule(string moduleName)
        {
            XmlNode container = GetHttpModuleContainer(true);

            // An existing entry is reused and only its `type` is refreshed, so calling `Activate`
            // again does not add a duplicate module.
            XmlElement element = (XmlElement)container.SelectSingleNode(AddNameSpace(String.Format("add[@name='{0}']", moduleName)), _namespaceManager);
            if (element == null)
            {
                element = _doc.CreateElement("add", _namespace);
                element.SetAttribute("name", moduleName);

                container.AppendChild(element);
                container.AppendChild(_doc.CreateWhitespace("\r\n"));
            }
            element.SetAttribute("type", moduleName);
        }

        private void ClearHttpModule(string moduleName)
        {
            XmlNode container = GetHttpModuleContainer(false);
            if (container == null)
                return;

            XmlNode element = container.SelectSingleNode(AddNameSpace(String.Format("add[@name='{0}']", moduleName)), _namespaceManager);
            if (element != null && element.ParentNode != null)
            {
                element.ParentNode.RemoveChild(element);
            }
        }

        private void SetHttpHandler(string name, string type, string path)
        {
            XmlNode container = GetHttpHandlerContainer(true);

            // The classic httpHandlers section has no name attribute, so entries there are matched by path.
            string query = _integratedPipeline ? String.Format("add[@name='{0}']", name) : String.Format("add[@path='{0}']", path);
            // In classic mode the match is on `path`, so any existing handler for the same path is
            // taken over and retyped.
            XmlElement element = (XmlElement)container.SelectSingleNode(AddNameSpace(query), _namespaceManager);
            if (element == null)
            {
                element = _doc.CreateElement("add", _namespace);
                if (_integratedPipeline)
                    element.SetAttribute("name", name);

                XmlWhitespace whitespace = _doc.CreateWhitespace("\r\n");

                // This selects the first `add` child, so a new handler and its newline are
                // inserted ahead of all existing `add` entries in document order; it is appended
                // only when none exist.
                XmlNode lastAdd = container.SelectSingleNode(AddNameSpace("add"), _namespaceManager);
                if (lastAdd == null)
                {
                    container.AppendChild(element);
                    container.AppendChild(whitespace);
                }
                else
                {
                    container.InsertBefore(element, lastAdd);
                    container.InsertBefore(whitespace, lastAdd);
                }
            }
            element.SetAttribute("path", path);
            element.SetAttribute("type", type);
            element.SetAttribute("verb", "*");
            // Classic `httpHandlers` entries get only `path`, `type` and `verb`; the extra
            // attributes are written for the integrated `handlers` section only.
            if (_integratedPipeline)
            {
                element.SetAttribute("allowPathInfo", "true");
                element.SetAttribute("resourceType", "Unspecified");
            }
        }

        private void ClearHttpHandler(string name)
        {
            XmlNode container = GetHttpHandlerContainer(false);
            if (container == null)
                return;

            // In classic mode the `name` argument is not used and the entry is found by the fixed
            // assets path instead.
            string query = _integratedPipeline ? String.Format("add[@name='{0}']", name) : String.Format("add[@path='{0}']", IISFilterConstants.AssetsHandlerPath);
            XmlNode element = container.SelectSingleNode(AddNameSpace(query), _namespaceManager);
            if (element != null && element.ParentNode != null)
            {
                element.ParentNode.RemoveChild(element);
            }
        }

        private void SetAssembly(string assemblyName, Version version, string publicKeyToken)
        {
            XmlNode container = GetAssembliesContainer(true);

            // to look fro assembly name inside attribute string need to use contains for this case
            XmlElement element = (XmlElement)container.SelectSingleNode(AddNameSpace(String.Format("add[contains(@assembly,'{0}')]", assemblyName)), _namespaceManager);

            string assembly = String.Format("{0}, Version={1}, Culture=neutral, PublicKeyToken={2}", assemblyName,
                                            version, publicKeyToken);
            if (element == null)
            {
                element = _doc.CreateElement("add", _namespace);
                container.AppendChild(element);
                container.AppendChild(_doc.CreateWhitespace("\r\n"));
            }
            element.SetAttribute("assembly", assembly);
        }

        private void ClearAssembly(string assemblyName)
        {
            XmlNode container = GetAssembliesContainer(false);
            if (container == null)
                return;

            XmlElement element = (XmlElement)container.SelectSingleNode(AddNameSpace(String.Format("add[contains(@assembly,'{0}')]", assemblyName)), _namespaceManager);
            if (element != null && element.ParentNode != null)
            {
                element.ParentNode.RemoveChild(element);
            }
        }

        private void SetEnableSession()
        {
            // This set records which of the two session changes were actually made, so that
            // `RevertEnableSession` undoes only those.
            HashSet<string> modifiedSettings = new HashSet<string>();
            XmlNode systemWebContainer = GetSystemWebContainer();
            if (systemWebContainer != null)
            {
                // Only a `sessionState` whose mode is exactly "Off" is switched to "InProc"; any
                // other mode is left alone and not recorded.
                XmlElement sessionStateElement = (XmlElement)systemWebContainer.SelectSingleNode(AddNameSpace("sessionState[@mode='Off']"), _namespaceManager);
                if (sessionStateElement != null)
                {
                    sessionStateElement.SetAttribute("mode", "InProc");
                    modifiedSettings.Add("sessionStateOff");
                }
            }

            XmlNode container = GetHttpModuleContainer(false);
            if (container != null)
            {
                XmlElement removeSession = (XmlElement)container.SelectSingleNode(AddNameSpace("remove[@name='Session']"), _namespaceManager);
                XmlElement addSession = (XmlElement)container.SelectSingleNode(AddNameSpace("add[@name='Session']"), _namespaceManager);
                // The `remove` entry for Session is deleted only when no `add` entry for Session
                // exists.
                if (removeSession != null && addSession == null)
                {
                    removeSession.ParentNode.RemoveChild(removeSession);
                    modifiedSettings.Add("sessionModuleRemoved");
                }
            }

            // The file is written even when the set is empty, in which case it is an empty file.
            File.WriteAllLines(CreateModifiedFileName(), modifiedSettings);
        }

        private void RevertEnableSession()
        {
            // If no record file exists, nothing is reverted and the config session settings stay
            // as they are.
            if (!File.Exists(CreateModifiedFileName()))
                return;

            HashSet<string> modifiedSettings = new HashSet<string>(File.ReadAllLines(CreateModifiedFileName()));

            if (modifiedSettings.Contains("sessionStateOff"))
            {
                XmlNode systemWebContainer = GetSystemWebContainer();
                if (systemWebContainer != null)
                {
                    // The mode is restored to "Off" only if it is still "InProc"; a mode changed
                    // by hand since activation is kept.
                    XmlElement sessionStateElement = (XmlElement)systemWebContainer.SelectSingleNode(AddNameSpace("sessionState[@mode='InProc']"), _namespaceManager);
                    if (sessionStateElement != null)
                        sessionStateElement.SetAttribute("mode", "Off");
                }
            }

            if (modifiedSettings.Contains("sessionModuleRemoved"))
            {
                XmlNode container = GetHttpModuleContainer(false);
                if (container != null)
                {
                    XmlElement removeSession = (XmlElement)container.SelectSingleNode(AddNameSpace("remove[@name='Session']"), _namespaceManager);
                    if (removeSession == null)
                    {
                        // The restored `remove` entry is appended at the end of the container with
                        // no surrounding whitespace.
                        XmlElement removeSessionElement = _doc.CreateElement("remove");
                        removeSessionElement.SetAttribute("name", "Session");
                        container.AppendChild(removeSessionElement);
                    }
                }
            }

            // Deleting the record makes a second `Deactivate` revert nothing.
            File.Delete(CreateModifiedFileName());
        }

        private string CreateModifiedFileName()
        {
            // The result is the config path plus a fixed suffix, so the record sits beside the
            // web.config it describes.
            return String.Format("{0}.modified-{1}", _webConfigFile, "ESETSECAUTH");
        }

        private void CreateFakeFiles()
        {
            foreach (string fileName in GetFakeFilePaths())
            {
                if (!File.Exists(fileName))
                {
                    // The `using` disposes the stream at once, leaving an empty file; existing
                    // files are not touched.
                    using (File.Create(fileName)) { }
                }
            }
        }

        private void DeleteFakeFiles()
        {
            foreach (string fileName in GetFakeFilePaths())
            {
                if (File.Exists(fileName))
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    // Only zero-length files are deleted, so a file at one of these paths that has
                    // content is kept.
                    if (fileInfo.Length == 0)
                        File.Delete(fileName);
                }
            }
        }

        private IEnumerable<string> GetFakeFilePaths()
        {
            string webDir = Path.GetDirectoryName(_webConfigFile);
            const string fileNamePrefix = "__alrilixInternalContent";

            // Each configured name becomes one path in the config's folder; the name "X" maps to
            // "__alrilixInternalContentX.aspx" there.
            return IISFilterConstants.AlrilixFileNames.Select(name => Path.Combine(webDir, fileNamePrefix + name + ".aspx"));
        }

        private XmlNode GetHttpModuleContainer(bool createIfNotExists)
        {
            // NOTE: We need to access "modules" in this version of .Net configuration for integrated pipeline, else in winServer version of .Net < 4 we need to access "httpModules"
            return _integratedPipeline
                       ? GetContainer(createIfNotExists, "system.webServer", "modules")
                       : GetContainer(createIfNotExists, "system.web", "httpModules");
        }

        private XmlNode GetHttpHandlerContainer(bool createIfNotExists)
        {
            return _integratedPipeline
                       ? GetContainer(createIfNotExists, "system.webServer", "handlers")
                       : GetContainer(createIfNotExists, "system.web", "httpHandlers");
        }

        private XmlNode GetAssembliesContainer(bool createIfNotExists)
        {
            return GetContainer(createIfNotExists, "system.web", "compilation", "assemblies");
        }

        private XmlNode GetSystemWebContainer()
        {
            // This never creates the section, so callers get null when `system.web` is absent.
            return GetContainer(false, "system.web");
        }

        /// <summary>
        /// Walks from the root element one name at a time and returns null as soon as a step is
        /// missing, unless `createIfNotExists` is set. The first step uses "//", so it finds the
        /// first matching element anywhere in the document, while later steps look only at direct
        /// children. For ("system.web", "compilation", "assemblies") the lookups are //system.web,
        /// then its `compilation` child, then `assemblies`. A created element uses the document's
        /// namespace and is wrapped in newlines, and a missing first step is appended to the root.
        /// </summary>
        private XmlNode GetContainer(bool createIfNotExists, params string[] pathElements)
        {
            XmlNode container = _doc.DocumentElement;
            for (int i = 0; i < pathElements.Length; i++)
            {
                string element = pathElements[i];
                string xpath = (i == 0 ? "//" : "") + AddNameSpace(element);

                XmlNode newContainer = container.SelectSingleNode(xpath, _namespaceManager);

                if (newContainer == null)
                {
                    if (createIfNotExists)
                    {
                        newContainer = _doc.CreateElement(element, _namespace);
                        container.AppendChild(_doc.CreateWhitespace("\r\n"));
                        container.AppendChild(newContainer);
                        container.AppendChild(_doc.CreateWhitespace("\r\n"));
                    }
                    else
                    {
                        return null;
                    }
                }
                container = newContainer;
            }

            return container;
        }
        #endregion
    }
}
