/*
 * Runs the .NET 4.0 full prerequisite check only on Windows 7; on any other system it reports
 * success without checking. Both the version and the OS name must match, because the version
 * number alone can also belong to a server edition.
 */
using System;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites {
    
    public class DotNet40FullPrereqOnWin7x64 : DotNet40FullPrereq {
        public DotNet40FullPrereqOnWin7x64(): base() {}

        public override string Title {
            get {
                return _dotNetVersion.GetStringValue() + " (Win 7 only)";
            }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal() {
            if (Environment.OSVersion.Version.EqualsVersion(WindowsVersions.Seven) && OperatingSystemInfo.OperatingSystemName.Contains("Windows 7")) {
                return base.ExecuteInternal();
            } else {
                return Success;
            }
        }
    }
}
