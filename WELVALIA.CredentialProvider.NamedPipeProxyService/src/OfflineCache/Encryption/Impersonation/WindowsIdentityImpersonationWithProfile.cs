/*
 * Provides an impersonation that first tries to create the user's Windows profile through
 * userenv's CreateProfile and then impersonates through WindowsIdentityImpersonation, which
 * Dispose ends. Failures to create the profile are only logged, so impersonation goes ahead either
 * way.
 */
using WELVALIA.Utilities.NET4.UserIdentity;
using NLog;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation
{
    class WindowsIdentityImpersonationWithProfile : IImpersonation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly WindowsIdentityImpersonation orig;

        /// <summary>
        /// CreateProfile returns an HRESULT, where 0 means success, and writes the profile path
        /// into the buffer it is given.
        /// </summary>
        [DllImport("userenv.dll", CharSet = CharSet.Auto)]
        private static extern int CreateProfile(
           [MarshalAs(UnmanagedType.LPWStr)] string pszUserSid,
           [MarshalAs(UnmanagedType.LPWStr)] string pszUserName,
           [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszProfilePath,
           uint cchProfilePath);

        internal WindowsIdentityImpersonationWithProfile(ImpersonationCredentials credentials)
        {
            this.TryEnsureProfileExists(credentials);
            // Runs after the profile attempt; if it throws, the constructor fails and there is no
            // instance left to dispose.
            this.orig = new WindowsIdentityImpersonation(credentials.ToCredentialsWrapper(), true);
        }

        public void Dispose()
        {
            this.orig?.Dispose();
        }

        private void TryEnsureProfileExists(ImpersonationCredentials credentials)
        {
            try
            {
                string user;
                string userSid;
                // A short impersonation reads the user's name and SID from the current identity,
                // and it is disposed before CreateProfile runs.
                using (new WindowsIdentityImpersonation(credentials.ToCredentialsWrapper(), true))
                {
                    user = WindowsIdentity.GetCurrent().Name;
                    userSid = WindowsIdentity.GetCurrent().User.ToString();
                }
                Logger.Trace("Ensuring profile exists for user {0} with SID {1}", user, userSid);

                // A capacity of 260 matches MAX_PATH, and the same value is passed as the buffer
                // length in characters.
                StringBuilder path = new StringBuilder(260);
                uint length = (uint)path.Capacity;
                int result = WindowsIdentityImpersonationWithProfile.CreateProfile(userSid, credentials.UserKey.UserName, path, length);

                if (result != 0)
                {
                    string msg = "Invalid result from CreateProfile: " + result;
                    // unchecked is needed because the HRESULT constant is larger than int.MaxValue
                    // when written as a literal.
                    if(result == unchecked((int)0x80070005L))
                    {
                        msg += " (Access denied)";
                    }
                    throw new Exception(msg);
                }
                Logger.Trace("New profile path: {0}", path);
            }
            catch (Exception e)
            {
                // Every failure is logged at debug level and swallowed, so the constructor still
                // goes on to impersonate.
                Logger.Debug("Unable to create profile for user {0} (maybe already created): {1}", credentials.UserKey, e.Message);
            }
        }
    }
}
