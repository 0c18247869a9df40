/*
 * Logs a user on with the given credentials and impersonates the resulting token on the calling
 * thread until disposed. Dispose reverts the impersonation first and then releases the context and
 * the token, so the token outlives the impersonation.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace WELVALIA.Utilities.NET4.UserIdentity
{
    /// <summary>
    /// Logs the user on and impersonates them on the current thread until disposed.
    /// </summary>
    public class WindowsIdentityImpersonation : IDisposable
    {
        private readonly SafeHandle token;
        private readonly WindowsImpersonationContext context;

        public WindowsIdentityImpersonation(CredentialsWrapper credentials, bool interactive)
        {
            token = Logon.LogonUser(credentials, interactive);
            // A null token means the logon failed; the constructor throws before anything is
            // impersonated, so there is nothing to dispose.
            if (token == null)
            {
                throw new Exception("Unable to log on user " + credentials.UserName);
            }
            context = WindowsIdentity.Impersonate(token.DangerousGetHandle());
        }

        public void Dispose()
        {
            context.Undo();
            context.Dispose();
            token.Dispose();
        }
    }
}
