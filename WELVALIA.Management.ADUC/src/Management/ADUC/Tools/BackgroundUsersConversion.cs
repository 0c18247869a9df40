/*
 * Resolves directory entries, given as LDAP paths, into account names paired with realms on a
 * background thread, and auto-registers each user with the management service. The constructor
 * starts the work at once. GetUsersWithPossibleWaiting blocks on a ManualResetEvent until that
 * pass finishes, then returns the list or rethrows the stored exception. The thread writes
 * convertedData and exception before setting the event, and callers read them only after waiting.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Network;
using NLog;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Management.ADUC.Tools
{
    public class BackgroundUsersConversion
    {
        public class UserAndRealm
        {
            public string UserName { get; set; }
            public UserRealm_WithAutoRegParams Realm { get; set; }

            public override string ToString()
            {
                return $"{UserName} ({Realm.Name})";
            }
        }

        #region PrivateFields
        List<string> ldapPaths;
        List<UserAndRealm> convertedData;
        Exception exception;
        /// <summary>
        /// Starts unset and is set once by the background thread; after that, every WaitOne returns
        /// immediately.
        /// </summary>
        ManualResetEvent conversionDone = new ManualResetEvent(false);
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public methods
        public BackgroundUsersConversion(List<string> ldapPaths)
        {
            this.ldapPaths = ldapPaths;
            new Thread(BackgroundThreadWork) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Counts the input paths without waiting, so it can differ from the number of users
        /// finally returned.
        /// </summary>
        public int GetCount()
        {
            return ldapPaths.Count;
        }

        public List<UserAndRealm> GetUsersWithPossibleWaiting()
        {
            Logger.Debug("Waiting for converted users");
            // A WelvaliaException from the background pass gets one synchronous retry on the
            // calling thread. Any other exception, or a second failure, is rethrown.
            conversionDone.WaitOne();
            if (exception != null && exception is WELVALIA.Services.Interfaces.Exceptions.WelvaliaException)
            {
                // DoWork rebuilds convertedData and either clears or replaces exception, so the
                // check below sees only the retry's outcome.
                DoWork();
            }
            if (exception != null) throw exception;
            Logger.Debug("ADUC control given the following users: {0}", string.Join(", ", convertedData.Select(x => x.ToString()).ToArray()));
            return convertedData;
        }
        #endregion

        #region BackgroundWork
        private void BackgroundThreadWork()
        {
            DoWork();
            // Reached even when the pass failed, because DoWork stores every exception instead of
            // letting it escape.
            conversionDone.Set();
        }

        private void DoWork()
        {
            Logger.Debug("Beginning users conversion: {0}", string.Join(", ", ldapPaths.ToArray()));
            try
            {
                var dh = new DomainHelper();
                // A fresh list on each run keeps a retry from duplicating entries.
                convertedData = new List<UserAndRealm>();
                foreach (var path in ldapPaths)
                {
                    Logger.Debug("Converting LDAP path: {0}", path);
                    string userName = null;
                    Logger.Debug("Converting LDAP path locally");

                    using (var de = dh.GetRawDirectoryEntry(path))
                    {
                        // The as-cast yields null when the property value is not a string.
                        userName = de.Properties["samAccountName"].Value as string;
                    }
                    Logger.Debug("Converted to: {0}", userName);

                        var domainName = ExtractDomainNameFromLdapPath(path);

                        Logger.Debug("Domain name extracted for LDAP path: {0}", domainName);

						var realm = StandardRealms.CreateRealmForAdDomain(domainName);

						Logger.Debug("Realm: {0}", realm);

						var user = new UserAndRealm { UserName = userName, Realm = realm };
						// The user is added before registration, so a failed registration still
						// leaves it in the result.
						convertedData.Add(user);

						try
						{
							Connector.Instance.ApiService_Management.AutoRegisterUser(user.Realm, user.UserName);
						}
						catch (Exception ex)
						{
							Logger.Error(ex, "User auto-registration failed: {0}", user);
							// don't stop in this case since the authentication might succeed or not. if it doesn't succeed, login attempts will be rejected
						}
                }

                Logger.Debug("Users conversion done: {0}", string.Join(", ", convertedData.Select(x => x.ToString()).ToArray()));
                // Cleared here so that a successful retry erases the first pass's error.
                exception = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Users conversion exception.");
                // One failing path ends the whole pass; the partial list remains, but
                // GetUsersWithPossibleWaiting will throw.
                exception = ex;
            }
        }

        private static string ExtractDomainNameFromLdapPath(string ldapPath)
        {
            Logger.Trace("Extracting domain name from path: {0}", ldapPath);
            var domains = new List<string>();

            var schemeSeparator = "//";
            var schemeEndPos = ldapPath.IndexOf(schemeSeparator);
            Logger.Trace("Scheme end pos: {0}", schemeEndPos);
            if (schemeEndPos == -1)
            {
                throw new Exception("Unable to extract domain name");
            }

            var hostSeparator = "/";
            // The search starts after "//", so this finds the slash that ends the host; a path
            // without it throws.
            var hostEndPos = ldapPath.IndexOf(hostSeparator, schemeEndPos + schemeSeparator.Length);
            Logger.Trace("Host end pos: {0}", hostEndPos);
            if (hostEndPos == -1)
            {
                throw new Exception("Unable to extract domain name");
            }

            var fqdnPath = ldapPath.Substring(hostEndPos + hostSeparator.Length);
            Logger.Trace("Path: {0}", fqdnPath);
            foreach (var component in fqdnPath.Split(','))
            {
                var keyValue = component.Split('=');
                if (keyValue.Length == 2 && keyValue[0] == "DC")
                {
                    domains.Add(keyValue[1]);
                }
            }
            return string.Join(".", domains.ToArray());
        }


        #endregion
    }
}
