/*
 * Detects the Remote Server Administration Tools by checking that both listed files exist in the
 * system directory. When they are missing and a 32-bit process runs on a 64-bit OS, it retries
 * with file-system redirection turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class RsatPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _title = "Windows Server Remote Administration Tools";

        public override string Title { get { return _title; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            var rsatFiles = new List<string>
            {
                Path.Combine(Environment.SystemDirectory, "dsa.msc"),        // Active Directory Users and Computers
                Path.Combine(Environment.SystemDirectory, "dsadmin.dll")     // Active Directory LDAP Utility
            };

            // Kept as a delegate so the same test can be rerun inside
            // WithoutFileSystemRedirection; All requires every file to exist.
            Func<bool> filesExist = () => rsatFiles.All(File.Exists);

            bool rsatPresent = filesExist();

            // The retry only matters for a 32-bit process on a 64-bit OS, where the system
            // directory path is redirected; in any other case the first result stands.
            if (!rsatPresent && OsBitness.Is64BitOs && !OsBitness.Is64BitProcess)
            {
                // to access rsat commands on x64 from our x86 bitness, we have to use WOW64
                // https://msdn.microsoft.com/en-us/library/windows/desktop/aa384187(v=vs.85).aspx
                Logger.Debug("Did not locate RSAT tools, retrying without filesystem redirection...");
                rsatPresent = OsBitness.WithoutFileSystemRedirection(filesExist);
            }

            if (rsatPresent)
            {
                Logger.Debug("RSAT tools located.");
                return Success;
            }

            Logger.Debug("Unable to locate RSAT tools.");
            return Failure(string.Format("The {0} was not located.  Please install it before re-running setup.", _title));
        }
    }
}
