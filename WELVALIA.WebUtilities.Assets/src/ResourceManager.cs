/*
 * Serves embedded manifest resources from one assembly, addressing each by prefixing a namespace
 * to the requested name. Open checks Exists, reads the manifest stream under the scoped name and
 * wraps it in a ResourceFile with the MIME type mapped from the unscoped name. Every file shares
 * one last-modified time, taken from the assembly file on disk at construction.
 */
using System;
using System.IO;
using System.Reflection;
using WELVALIA.WebUtilities.Assets.Mime;

namespace WELVALIA.WebUtilities.Assets
{
    public class ResourceManager : IResourceManager
    {
        private readonly IMimeTypeMapper _mimeTypeMapper;
        private readonly Assembly _assembly;
        private readonly string _scopeNamespace;

        private readonly DateTime _assemblyLastModified;

        /// <summary>
        /// Uses the assembly and namespace that contain the given type.
        /// </summary>
        public ResourceManager(IMimeTypeMapper mimeTypeMapper, Type locatorType)
            : this(mimeTypeMapper, Assembly.GetAssembly(locatorType), locatorType.Namespace)
        {
        }

        public ResourceManager(IMimeTypeMapper mimeTypeMapper, Assembly assembly, string scopeNamespace)
        {
            _mimeTypeMapper = mimeTypeMapper;
            _assembly = assembly;
            _scopeNamespace = scopeNamespace;

            var lastModified = new FileInfo(assembly.Location).LastWriteTimeUtc;
            // Rebuilt without sub-second ticks, e.g. 10:15:30.750 becomes 10:15:30, keeping UTC
            // kind.
            _assemblyLastModified = new DateTime(
                lastModified.Year, lastModified.Month, lastModified.Day,
                lastModified.Hour, lastModified.Minute, lastModified.Second, DateTimeKind.Utc);
        }

        public bool Exists(string name)
        {
            _assembly.GetManifestResourceNames();
            var scopedName = ScopedName(name);
            return (_assembly.GetManifestResourceInfo(scopedName) != null);
        }

        public ResourceFile Open(string name)
        {
            if (!Exists(name))
            {
                throw new FileNotFoundException(string.Format("Resource '{0}' does not exist.", name));
            }

            var scopedName = ScopedName(name);
            var stream = _assembly.GetManifestResourceStream(scopedName);
            return new ResourceFile(scopedName, stream, _assemblyLastModified, _mimeTypeMapper.Map(name));
        }

        private string ScopedName(string name)
        {
            // For scope "App.Web" and name "site.css" this gives "App.Web.site.css".
            return _scopeNamespace + "." + name;
        }
    }
}
