/*
 * Logs a directory-sync failure and, for COM error codes it recognises, rethrows it as a
 * WelvaliaException with a short message for the user. The checks run in order and the first match
 * throws. Anything else ends by logging the message of the exception and of each inner exception.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using NLog;
using System;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Turns directory errors into WelvaliaException messages; codes it does not recognise only get
    /// logged, and the method returns without throwing.
    /// </summary>
    public class ExceptionDetect
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Detects type of exception while synching LDAP directory.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="options">LDAP syncing options.</param>
        public static void Walk(Exception exception, RealmSyncOptions options)
        {
            Logger.Error("Error: {0}", exception.Message);
            Logger.Error("Source: {0}", exception.Source);

            // DirectoryServicesCOMException derives from COMException, so it must stay the first
            // case; when none of its codes match it breaks and never reaches the COMException
            // checks.
            switch (exception)
            {
                case System.DirectoryServices.DirectoryServicesCOMException e:
                    Logger.Error("Code: 0x{0:X} ({1})", e.ErrorCode, e.ErrorCode);
                    Logger.Error("Extended message: {0}", e.ExtendedErrorMessage);
                    Logger.Error("Extended code: 0x{0:X} ({1})", e.ErrorCode, e.ErrorCode);

                    // A logon-denied extended error and an invalid-credentials error code lead to
                    // the same message.
                    if (e.ExtendedError == unchecked((int)E_LOGON_DENIED) || e.ErrorCode == unchecked((int)LDAP_INVALID_CREDENTIALS))
                        throw new WelvaliaException("Invalid user name or password.");
                    if (e.ExtendedError == (int)E_NOT_AUTHENTICATED)
                        throw new WelvaliaException("Not authenticated.");
                    // The same unwilling-to-perform code gets a different message when the sync
                    // options carry an empty password.
                    if (e.ErrorCode == unchecked((int)LDAP_UNWILLING_TO_PERFORM))
                        throw new WelvaliaException(options.Password.Length == 0 ? "Missing password." : "The server is unwilling to perform.");
                    break;
                case System.Runtime.InteropServices.COMException e:
                    if (e.ErrorCode == unchecked((int)LDAP_INVALID_CREDENTIALS))
                    {
                        throw new WelvaliaException("Invalid credentials.");
                    }
                    Logger.Error("HResult: 0x{0:X} ({1})", e.ErrorCode, e.ErrorCode);
                    if (e.ErrorCode == unchecked((int)LDAP_SERVER_DOWN))
                        throw new WelvaliaException("The server is not available.");
                    if (e.ErrorCode == unchecked((int)LDAP_NO_SUCH_OBJECT))
                        throw new WelvaliaException("There is no available data object to read. Check the server path or filter configuration");
                    break;
            }

            // Runs only when nothing above threw; the loop starts with the exception itself, so
            // its message is logged a second time before the inner ones.
            for (var ex = exception; ex != null; ex = ex.InnerException)
                Logger.Error(ex.Message);
        }

        /// <summary>
        /// These are kept as uint so hexadecimal literals above 0x7FFFFFFF compile. Comparing them
        /// with the int ErrorCode and ExtendedError needs the unchecked casts above, while
        /// E_NOT_AUTHENTICATED fits in an int and is cast without one.
        /// </summary>
        private const uint E_LOGON_DENIED = 0x8009030C;
        private const uint E_NOT_AUTHENTICATED = 0x000004DC;
        private const uint LDAP_SERVER_DOWN = 0x8007203A;
        private const uint LDAP_INVALID_CREDENTIALS = 0x8007052e;
        private const uint LDAP_UNWILLING_TO_PERFORM = 0x80072035;
        private const uint LDAP_NO_SUCH_OBJECT = 0x80072030;
    }
}
