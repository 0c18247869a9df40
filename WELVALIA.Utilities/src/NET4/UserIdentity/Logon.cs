using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace WELVALIA.Utilities.NET4.UserIdentity
{
    /// <summary>
    /// Logs a Windows account on with its password (advapi32 LogonUser).
    /// </summary>
    public static class Logon
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, IntPtr password, int logonType, int logonProvider, out SafeAccessTokenHandle token);

        /// <summary>
        /// Returns the logon token, or null when the credentials are refused. An interactive logon
        /// gives a token that can be impersonated with the user's profile and network identity.
        /// </summary>
        public static SafeHandle LogonUser(CredentialsWrapper credentials, bool interactive)
        {
            IntPtr password = Marshal.SecureStringToGlobalAllocUnicode(credentials.Password);
            try
            {
                SafeAccessTokenHandle token;
                if (!LogonUser(credentials.UserName, credentials.Domain, password,
                    interactive ? LOGON32_LOGON_INTERACTIVE : LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
                {
                    token.Dispose();
                    return null;
                }
                return token;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(password);
            }
        }
    }
}
