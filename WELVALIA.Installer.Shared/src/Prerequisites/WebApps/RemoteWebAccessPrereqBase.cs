/*
 * Finds Remote Web Access by probing a fixed list of install folders, taking the first one that
 * exists and recording both its path and whether that layout uses fake files. The path then goes
 * to CheckProcessModel, whose result becomes the outcome. WebRoot and UsesFakeFiles return the
 * stored values for any outcome except Unknown and Failure.
 */
using System;
using System.IO;
using System.Linq;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public abstract class RemoteWebAccessPrereqBase : WebAppPrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected RemoteWebAccessPrereqBase(DomainHelper domainHelper, IntegrationMode integrationMode) : base(domainHelper, integrationMode)
        {
        }

        public override string Title => "Remote Web Access";

        protected override ResultWrapper ExecuteInternal()
        {
            // Null means none of the candidate folders exists.
            var versionInfo = GetWebsiteVersionInfo();

            if (versionInfo == null)
            {
                return Failure("Remote Web Access is not installed.");
            }

            Logger.Trace("Found Remote Web Access installed at '{0}'", versionInfo.WebRoot);

            _webRoot = versionInfo.WebRoot;
            // Copied from the matching entry; of the three candidates only the SBS 2011 folder
            // sets it to true.
            _usesFakeFiles = versionInfo.UsesFakeFiles;

            return CheckProcessModel(_webRoot);
        }

        /// <summary>
        /// FirstOrDefault checks the entries top to bottom and stops at the first folder that
        /// exists, so if several exist the earlier one decides both WebRoot and UsesFakeFiles. The
        /// paths are literal paths on drive C.
        /// </summary>
        private static VersionInfo GetWebsiteVersionInfo()
        {
            // Order matters!
            return new[] 
            {
                // Server 2008 R2, 2012
                new VersionInfo
                {
                    WebRoot = @"C:\Program Files\Windows Server\Bin\WebApps\RemoteAccess",
                    UsesFakeFiles = false
                },
                // SBS 2011.
                new VersionInfo
                {
                    WebRoot = @"C:\Program Files\Windows Small Business Server\Bin\WebApp\RemoteAccess",
                    UsesFakeFiles = true
                },
                // SBS 2008.
                new VersionInfo
                {
                    WebRoot = @"C:\Program Files\Windows Small Business Server\Bin\webapp\Remote",
                    UsesFakeFiles = false
                }
            }.FirstOrDefault(x => Directory.Exists(x.WebRoot));
         }

        private string _webRoot;
        private bool _usesFakeFiles;

        public string WebRoot
        {
            get
            {
                // Any outcome other than Unknown or Failure exposes the root.
                if (Outcome == TaskOutcome.Unknown || Outcome == TaskOutcome.Failure)
                {
                    throw new InvalidOperationException($"The {nameof(WebRoot)} cannot be determined if the evaluation outcome was not successful.");
                }

                return _webRoot;
            }
        }

        /// <summary>
        /// Same guard as WebRoot; the value is whatever the matched candidate entry carried.
        /// </summary>
        public bool UsesFakeFiles
        {
            get
            {
                if (Outcome == TaskOutcome.Unknown || Outcome == TaskOutcome.Failure)
                {
                    throw new InvalidOperationException($"The {nameof(UsesFakeFiles)} cannot be determined if the evaluation outcome was not successful.");
                }

                return _usesFakeFiles;
            }
        }

        /// <summary>
        /// Pairs a candidate folder with its fake-files flag; used only inside
        /// GetWebsiteVersionInfo.
        /// </summary>
        private class VersionInfo
        {
            public string WebRoot { get; set; }

            public bool UsesFakeFiles { get; set; }
        }
    }
}
