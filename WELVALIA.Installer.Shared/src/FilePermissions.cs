/*
 * Rewrites a file's access control list so that only a chosen set of accounts can use it, each
 * with full control. FilePermissionsBase does the work: it turns off inheritance, removes the
 * rules already present, adds one allow rule per account name and writes the list back.
 * ConfigFilePermissions grants the local system account, the domain administrators group and,
 * optionally, the service account. SessionFilePermissions grants the local system account and the
 * user running the process. Both resolve names from well-known SIDs, and both log and then rethrow
 * any failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using WELVALIA.Utilities.Network;

using NLog;

namespace WELVALIA.Installer.Shared {
    
    public abstract class FilePermissionsBase {
        protected void AddSecurityEntry(FileSecurity security, string EntryName) {
            Logger.Trace("Adding permissions for \"{0}\"", EntryName);
            // Each account gets an Allow rule for FullControl with no inheritance flags, so the
            // rule applies to this file alone.
            security.AddAccessRule(new FileSystemAccessRule(EntryName, FileSystemRights.FullControl, AccessControlType.Allow));
        }
        protected string TranslateSidToName(SecurityIdentifier sid, string DefaultName) {
            try {
                // Translating the SID gives the name as the system spells it, which can differ
                // from the English default on localized Windows. If the translation throws, the
                // caller's default name is used instead.
                return sid.Translate(typeof(NTAccount)).Value;
            } catch (Exception ex) {
                Logger.Trace("Cannot resolve SID name for \"{0}\"", sid, ex.Message);
                return DefaultName;
            }
        }
        protected void Update(string file, List<string> entries) {
            var security = File.GetAccessControl(file);
            // Marks the list as protected, and passes false so inherited rules are dropped rather
            // than copied in. Only the entries added below remain.
            security.SetAccessRuleProtection(true, false);

            //now clear all current entries
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount))) {
                security.RemoveAccessRule(rule);
            }
            //now write the new entries!
            foreach (var entry in entries) {
                AddSecurityEntry(security, entry);
            }
            File.SetAccessControl(file, security);
        }
        protected static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    }

    public class ConfigFilePermissions : FilePermissionsBase{        

        //Permissions are:
        //NT AUTHORITY\SYSTEM
        //<Your-Domain>\Domain Admins
        //<Your-Domain>\<SOLVEREN-Service-Account> (Only if included)        
        public void Update(string file, bool includeServiceAccount) {

            try {
                Logger.Trace("Updating configuration permissions");

                var domainHelper = new DomainHelper();
                // Domain Admins is a domain-relative SID, so it is built through DomainHelper.
                // Local system is built with a null domain SID instead.
                string domainAdmins = TranslateSidToName(domainHelper.GetWellKnownSid(WellKnownSidType.AccountDomainAdminsSid), "Domain Admins");
                string localSystem = TranslateSidToName(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), "NT AUTHORITY\\SYSTEM");

                var entries = new List<string> { localSystem, domainAdmins };
                if (includeServiceAccount) {
                    entries.Add(NetworkProperties.WelvaliaServiceAccountName);
                }
                Update(file, entries);
            } catch (Exception e) {
                Logger.Error("Cannot update permissions: {0}", e.Message);
                throw;
            }
        }
    }

    public class SessionFilePermissions : FilePermissionsBase {
        public void Update(string file) {
            try {
                Logger.Trace("Updating session permissions");

                string localSystem = TranslateSidToName(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), "NT AUTHORITY\\SYSTEM");
                string currentUser = WindowsIdentity.GetCurrent().Name;
                var entries = new List<string> { localSystem, currentUser };
                Update(file, entries);
            } catch (Exception e) {
                Logger.Error("Cannot update permissions: {0}", e.Message);
                throw;
            }
        }
    }
}
