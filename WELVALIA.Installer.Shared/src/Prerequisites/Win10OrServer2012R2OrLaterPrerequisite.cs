/*
 * Passes when the running Windows version is above a given threshold, or equal to it on a server
 * edition. Versions are compared as integers produced by ToWindowsInteger, and the server test
 * calls GetVersionEx through P/Invoke.
 */
using System;
using System.Runtime.InteropServices;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class Win10OrServer2012R2OrLaterPrerequisite : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title => "Windows version";

        protected override ResultWrapper ExecuteInternal()
        {
            // The threshold is given in the same integer form ToWindowsInteger produces.
            if (!IsWin10OrServer2012R2OrLater(603))
            {
                return Failure("Windows 10 / Windows Server 2012R2 or later is required.");
            }

            return Success;
        }

        public static bool IsWin10OrServer2012R2OrLater(int windowsVersion)
        {
            int version = Environment.OSVersion.Version.ToWindowsInteger();
            // At exactly the threshold only a server edition passes; anything higher passes and
            // anything lower fails.
            if (version == windowsVersion)
            {
                return IsWindowsServer();
            }

            return version > windowsVersion;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        internal struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        private static bool IsWindowsServer()
        {
            try
            {
                // GetVersionEx requires the size field to hold the structure's size before the
                // call.
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX {dwOSVersionInfoSize = Marshal.SizeOf(typeof (OSVERSIONINFOEX))};
                if (GetVersionEx(ref osVersionInfo))
                {
                    // 1 is VER_NT_WORKSTATION, so domain controllers and servers both count as
                    // server editions.
                    return osVersionInfo.wProductType != 1;
                }
            }
            catch
            {
                Logger.Error("Error while checking if OS is Windows Server.");
            }

            // A thrown error or a false return from GetVersionEx both end here as not a server.
            return false;
        }
    }
}
