/*
 * Passes when the running OS version is at least Windows 7; otherwise it fails with a message
 * naming the minimum client and server releases.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites {
    public class WinSevenOrLaterPrereq : PrerequisiteBase {
        
        public override string Title { get { return "Windows version"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal() {
            return Environment.OSVersion.Version.GreaterThanOrEquals(WindowsVersions.Seven)
                       ? Success
                       : Failure("Windows 7 / Windows Server 2008 R2 or later is required.");
        }

    }

}
