/*
 * Holds, for the whole process, the internal URL prefix and a resource manager over resources
 * embedded in this assembly, found under this namespace plus ".Resources". Setup must be called
 * before Instance, which otherwise throws. The first Setup call fixes the flag, and later calls
 * return false whatever flag they pass. With the virtual path provider enabled, a second resource
 * manager is registered with ASP.NET so the embedded pages can be served as virtual files, and
 * OtpPageName switches to the .aspx name.
 */
using System;
using System.Reflection;
using System.Web.Hosting;
using WELVALIA.WebUtilities.Assets;
using WELVALIA.WebUtilities.Assets.Mime;

namespace WELVALIA.IISFilter.Assets
{
    public class AssetManager
    {
        /// <summary>
        /// The field is volatile so the unlocked null check in Setup and Instance sees a fully
        /// constructed object.
        /// </summary>
        private static volatile AssetManager _instance;

        private readonly IResourceManager _staticManager;
        private readonly bool _useVirtualPathProvider;


        private AssetManager(bool useVirtualPathProvider)
        {
            PathPrefix = "__alrilixInternalContent";
            // Gives "WELVALIA.IISFilter.Assets.Resources", since the namespace is taken from
            // AssetManager itself.
            string resourcePathPrefix = GetType().Namespace + ".Resources";
            var mimeTypeMapper = new ManualMimeTypeMapper();
            var assembly = Assembly.GetExecutingAssembly();

            _staticManager = new ResourceManager(mimeTypeMapper, assembly, resourcePathPrefix);
            _useVirtualPathProvider = useVirtualPathProvider;

            if (useVirtualPathProvider)
            {
                string pathPrefix = resourcePathPrefix;
                // The provider gets its own ResourceManager over the same assembly and prefix. It
                // receives PathPrefix so it can recognise "~/__alrilixInternalContent..." paths.
                HostingEnvironment.RegisterVirtualPathProvider(new ResourceVirtualPathProvider(
                    new ResourceManager(mimeTypeMapper, assembly, pathPrefix), PathPrefix));
            }
        }

        public IResourceManager StaticResourceManager
        {
            get { return _staticManager; }
        }

        public string PathPrefix { get; private set; }

        public string UrlForPage(string pageName)
        {
            // No separator is inserted, so "Otp.html" gives "~/__alrilixInternalContentOtp.html",
            // matching the internal URL patterns.
            return string.Format("~/{0}{1}", PathPrefix, pageName);
        }

        public string ReturnUrlKey
        {
            get { return "returnUrl"; }
        }

        public string ErrorMessageUrlKey
        {
            get { return "errorMessage"; }
        }

        /// <summary>
        /// Returns "Otp.html" when pages are served as raw assets and "Otp.aspx" when they go
        /// through the virtual path provider.
        /// </summary>
        public string OtpPageName
        {
            get
            {
                if (!_useVirtualPathProvider)
                {
                    return Constants.OtpPageName;
                }
                else
                {
                    return Constants.VirtualOtpPageName;
                }
            }
        }

        public static AssetManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new InvalidOperationException("Assets have not been setup yet.");
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns true only to the call that created the instance. The second null check inside
        /// the lock stops two racing callers from both constructing one.
        /// </summary>
        public static bool Setup(bool useVirtualPathProvider)
        {
            if (_instance == null)
            {
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new AssetManager(useVirtualPathProvider);
                        return true;
                    }
                }
            }

            return false;
        }

        private static readonly object LockObject = new object();
    }
}
