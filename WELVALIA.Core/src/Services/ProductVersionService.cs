/*
 * Determines whether the installed product is up to date. GetProductVersionState downloads
 * metadata and copies it into unmanaged memory. It passes that memory to the native
 * GetLatestVersion with OS, platform and language, and the native call fills in the latest
 * version, a relative path and a changelog path. The installed version is the highest one reported
 * by servers that have no error. Comparing the two gives Ok or OutOfDate, and any failure yields
 * ProductVersionState.Empty instead of an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using WELVALIA.Core.Servers.ServersFinder;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using System.Net;


namespace WELVALIA.Core.Services
{
    public class ProductVersionService : RetryableService, IProductVersionService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _versionCheckProductUrl;

        private readonly string _versionCheckMetadataUrl;

        private readonly IServersFinder _serversFinder;

        /// <summary>
        /// Strings are marshalled as UTF-16 with cdecl. Each StringBuilder output is paired with
        /// its capacity as a length limit, and the caller treats any status other than 0 as
        /// failure.
        /// </summary>
        [DllImport(
            "WELVALIA.Shared.SOLVEREN.dll",
            EntryPoint = "GetLatestVersion",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLatestVersion(
            IntPtr inData, int dataLen,
            // platform params
            string os, string platform, string language,
            // out params
            StringBuilder outVersion, int outVersionLen,
            StringBuilder outPath, int outPathLen,
            StringBuilder outChangelogPath, int outChangelogPathLen,
            StringBuilder outErrorMsg, int outErrorMsgLen);


        public ProductVersionService(
            string versionCheckProductUrl,
            string versionCheckMetadataUrl,
            IServersFinder serversFinder)
        {
            _versionCheckProductUrl = versionCheckProductUrl;
            _versionCheckMetadataUrl = versionCheckMetadataUrl;
            _serversFinder = serversFinder;
        }

        /// <summary>
        /// Logs any download failure and returns null, which the caller maps to an empty state.
        /// </summary>
        private static byte[] LoadMetadataFromRepository(string url)
        {
            Logger.Trace("Downloading product version metadata from {0}", url);
            try
            {
                using (var webClient = new WebClient())
                {
                    return webClient.DownloadData(url);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception while loading metadata from repository {0}", url);
                return null;
            }
        }


        public ProductVersionState GetProductVersionState()
        {
            var version = new StringBuilder(32);
            var path = new StringBuilder(1024);
            var changelogPath = new StringBuilder(1024);
            var errorMsg = new StringBuilder(256);

            var metadata = LoadMetadataFromRepository(_versionCheckMetadataUrl);
            if (metadata == null)
                return ProductVersionState.Empty;

            // Element size (1 for byte) times the length makes the block exactly as long as the
            // downloaded data.
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(metadata[0]) * metadata.Length);
            // If a failure happens before the native call returns, the log reports this initial
            // -99 as the status.
            int status = -99;
            var platform = Environment.Is64BitProcess ? "x64" : "x86"; // os, platform, language
            try
            {
                Marshal.Copy(metadata, 0, ptr, metadata.Length);

                status = GetLatestVersion(
                    ptr, metadata.Length,
                    "windows", platform, "en_US",
                    version, version.Capacity,
                    path, path.Capacity,
                    changelogPath, changelogPath.Capacity,
                    errorMsg, errorMsg.Capacity);

                // A nonzero status is thrown here, caught below, and turned into an empty state.
                if (status != 0)
                    throw new Exception("Invalid status code returned");

                // A message returned with status 0 is only logged as a warning, and the result is
                // still used.
                if (errorMsg.Length > 0)
                    Logger.Warn("Getting the latest version says: {0}", errorMsg);

                // If no server answers without error, there is no installed version to compare, so
                // the state is empty.
                var curVersion = GetCurrentInstalledVersion_OrNull();
                if (curVersion == null)
                    return ProductVersionState.Empty;

                // A malformed version string throws and ends in the catch. Installed 2.4 against
                // latest 2.5 gives OutOfDate, and an equal or newer installed version gives Ok.
                var ver = new Version(version.ToString());
                return new ProductVersionState(
                    curVersion >= ver
                        ? ProductVersionStatus.Ok
                        : ProductVersionStatus.OutOfDate,
                    url: path.Insert(0, _versionCheckProductUrl + '/').ToString(), // insert base url
                    mostRecentVersion: ver.ToString(),
                    currentInstalledVersion: curVersion.ToString(),
                    changelogPath: changelogPath.ToString());

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception while getting the latest version, status: {0}, errorMsg: {1}, os: {2}, platform: {3}, language: {4}",
                    status, errorMsg, "windows", platform, "en_US");
            }
            finally
            {
                // The unmanaged block is freed on every exit from the try: the early empty return,
                // the normal return and any exception.
                Marshal.FreeHGlobal(ptr);
            }
            return ProductVersionState.Empty;
        }

        /// <summary>
        /// Skips servers that report an error and keeps the highest parsed version, returning null
        /// if none is left. A malformed server version throws to the caller.
        /// </summary>
        private Version GetCurrentInstalledVersion_OrNull()
        {
            var servers = _serversFinder.FindServers();

            // find newest working
            Version maxVersion = null;
            foreach (var server in servers)
            {
                if (server.HasError)
                    continue;

                var version = new Version(server.Version);
                if (maxVersion == null || version > maxVersion)
                    maxVersion = version;
            }
            return maxVersion;
        }
    }
}
