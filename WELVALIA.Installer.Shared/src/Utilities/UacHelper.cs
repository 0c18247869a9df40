/*
 * Sorts the current process into one of four privilege cases. A non-interactive process is
 * reported as a service before any token is examined. Otherwise the Windows identity is checked
 * for the Administrators role. Failing that, the token's elevation type is read through the native
 * GetTokenInformation call. A limited (filtered) token means the user could elevate, and any other
 * type means they cannot.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Tells whether the installer process runs elevated, could be elevated (an administrator
    /// with a UAC-filtered token), cannot be, or runs without a user session (as a service).
    /// </summary>
    public static class UacHelper
    {
        public enum UacResult
        {
            IS_ADMIN,
            CAN_BE_ADMIN,
            CANNOT_BE_ADMIN,
            IN_WINDOWS_SERVICE
        }

        /// <summary>
        /// TokenElevationType is the token information class that returns a single int, which is
        /// why sizeof(int) is passed as the buffer length.
        /// </summary>
        private const int TokenElevationType = 18;
        private const int TokenElevationTypeLimited = 3;

        public static UacResult CheckIfIsAdmin()
        {
            if (!Environment.UserInteractive)
            {
                return UacResult.IN_WINDOWS_SERVICE;
            }

            using (var identity = WindowsIdentity.GetCurrent())
            {
                // Under UAC a filtered administrator token fails this role check, so
                // administrators running unelevated continue to the elevation-type test below.
                if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    return UacResult.IS_ADMIN;
                }

                int elevationType;
                int size;
                if (!GetTokenInformation(identity.Token, TokenElevationType, out elevationType, sizeof(int), out size))
                {
                    // SetLastError = true on the import is what makes GetLastWin32Error return the
                    // native failure code here.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                return elevationType == TokenElevationTypeLimited ? UacResult.CAN_BE_ADMIN : UacResult.CANNOT_BE_ADMIN;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out int tokenInformation, int tokenInformationLength, out int returnLength);
    }
}
