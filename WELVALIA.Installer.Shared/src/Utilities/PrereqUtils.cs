/*
 * Decides which installer prerequisites apply to a set of features being installed or removed, and
 * whether a complete uninstall may go ahead. Features are plain strings compared exactly and
 * case-sensitively. The domain-admin checks ask a caller-supplied DomainHelper about group
 * membership: the current user is checked for management tools, and the machine's computer account
 * for the other listed features. The complete-uninstall check runs in a fixed order: the version
 * gate, then the search for other servers, then the uninstall prerequisite tasks in parallel. It
 * returns an allow flag with a message, and any exception turns the result into a refusal.
 */
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using Grpc.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class PrereqUtils
    {
        /// <summary>
        /// Supplies the current user name and host name used by both membership checks. It is
        /// created once for each PrereqUtils instance.
        /// </summary>
        readonly InstallerEnvironmentVars InstallerEnv = new InstallerEnvironmentVars();

        private bool ManagementGroupMembership(DomainHelper domainHelper)
        {
            // Tests the installer user, not the machine, against the management group.
            return domainHelper.VerifyGroupMembership(InstallerEnv.Username, "ALRILIX Admins");
        }

        private bool ServicesGroupMembership(DomainHelper domainHelper)
        {
            string hostname = InstallerEnv.Hostname;
            // Computer accounts carry a trailing "$", e.g. "SRV01" is checked as "SRV01$".
            if (!hostname.EndsWith("$"))
                hostname += "$";

            // Tests the computer account, not the user, against the services group.
            return domainHelper.VerifyGroupMembership(hostname, "AlrilixServices");
        }

        public bool NeedsPingCorePrereq_Install(List<string> featuresToInstall)
        {
            // This is the same test as the static presence check. For example,
            // ["Management_Tools"] gives true, but ["Core_Service", "Management_Tools"] gives
            // false.
            bool result = InstallingFeaturesNeedingCorePresenceCheck(featuresToInstall);

            Logger.Trace("Ping Core prereq {0}", result ? "needed" : "not needed");
            return result;
        }

        public bool NeedsPingProvPrereq_Install(List<string> featuresToInstall)
        {
            // Only Core_Service triggers this prerequisite. A name in different case would not
            // match.
            bool result = featuresToInstall.IndexOf("Core_Service") != -1;

            Logger.Trace("Ping Prov prereq {0}", result ? "needed" : "not needed");
            return result;
        }

        public bool NeedsDomainAdminPrereq_Install(List<string> featuresToInstall, bool noDomainAdminMode, DomainHelper domainHelper)
        {
            // This mode skips every membership lookup, so the DomainHelper is never queried.
            if (noDomainAdminMode) {
                Logger.Trace("Domain Admin prereq not needed (No Domain Admin Mode)");
                return false;
            }

            // Domain-admin rights are needed as soon as one feature lacks its group membership:
            // ALRILIX Admins for management tools, AlrilixServices for the other listed features.
            foreach (string feature in featuresToInstall) {
                // The loop returns on the first feature that lacks its membership, so later
                // features are not checked. Features not named here never require the
                // prerequisite.
                if (feature == "Management_Tools") {
                    if (ManagementGroupMembership(domainHelper)) {
                        continue;
                    }
                    Logger.Trace("Adding Domain Admin prereq for {0}", feature);
                    return true;
                }

                if (feature == "Radius_Server" || feature == "Win_Credential_Provider" || feature == "Credential_Provider") {
                    if (!ServicesGroupMembership(domainHelper)) {
                        Logger.Trace("Adding Domain Admin prereq for {0}", feature);
                        return true;
                    }
                }
            }

            // Reached when the list is empty or every listed feature already has its membership.
            Logger.Trace($"Domain Admin prereq not needed");
            return false;
        }

        public bool NeedsDomainAdminPrereq_Uninstall(List<string> installedFeatures, bool noDomainAdminMode, DomainHelper domainHelper)
        {
            if (noDomainAdminMode) {
                Logger.Trace("Domain Admin prereq - Uninstall not needed (No Domain Admin Mode)");
                return false;
            }

            foreach (string feature in installedFeatures) {
                if (feature == "Management_Tools") {
                    // On uninstall the logic is inverted: existing membership means rights are
                    // needed, presumably to remove it.
                    if (!ManagementGroupMembership(domainHelper)) {
                        continue;
                    }
                    Logger.Trace("Adding Domain Admin prereq - Uninstall for {0}", installedFeatures);
                    return true;
                }

                if (feature == "Radius_Server" || feature == "Win_Credential_Provider" || feature == "Credential_Provider") {
                    if (ServicesGroupMembership(domainHelper)) {
                        Logger.Trace("Adding Domain Admin prereq - Uninstall for {0}", installedFeatures);
                        return true;
                    }
                }
            }

            // Reached when no listed feature still has a membership in place, including when the
            // list is empty.
            return false;
        }

        public Tuple<bool/*allows*/, string/*message*/> CanUninstallCompletely_MSI(IntegrationMode integrationMode, string msiVersionCheckProperty, string dbType, string dbConnectionString)
        {
            // An empty property means no version check; otherwise 0.0.0 is passed, which is below
            // 2.6.0 and blocks complete uninstall.
            return CanUninstallCompletely(integrationMode, String.IsNullOrEmpty(msiVersionCheckProperty) ? null : new Version(0, 0, 0) /* assuming check is fulfilled*/, dbType, dbConnectionString);
        }

        public Tuple<bool/*allows*/, string/*message*/> CanUninstallCompletely(IntegrationMode integrationMode, Version upgradedVersion_orNull, string dbType, string dbConnectionString)
        {
            // Only whether a connection string is present is logged, never its value.
            Logger.Trace("Checking if can uninstall completely: {0}, {1}, {2}", integrationMode, dbType, !string.IsNullOrEmpty(dbConnectionString));

            try {
                // A null version skips this gate entirely. For example, 2.5.9 is refused, while
                // 2.6.0 or 3.1 pass on to the next checks.
                if (upgradedVersion_orNull != null) {
                    var minVerAllowingCompleteUninstall = new Version(2, 6, 0);
                    if (upgradedVersion_orNull < minVerAllowingCompleteUninstall) {
                        // The message shows only major and minor, so it reads "2.6".
                        return Tuple.Create(false, String.Format("Cannot uninstall current Authentication Server completely. Complete uninstall is supported from version {0}.{1}.", minVerAllowingCompleteUninstall.Major, minVerAllowingCompleteUninstall.Minor));
                    }
                }

                // This check runs before the prerequisites, so when other servers exist no
                // prerequisite task is executed at all.
                if (ServersUtil.OtherServersExist(integrationMode, dbType, dbConnectionString)) {
                    return Tuple.Create(false, "Other Authentication Server(s) detected. Complete uninstall cannot be performed.");
                }

                // Each non-successful task adds one CRLF-terminated line. An empty string at the
                // end means every task succeeded.
                var warningMsgs = "";
                bool wasFailure = false;
                var resultsLock = new Object();
                var InstallableComponentFactory = new InstallableComponentFactory(integrationMode);
                // Prerequisites run in parallel; the lock guards the shared message string and
                // failure flag. Only Failure blocks; other non-success outcomes just add warnings.
                InstallableComponentFactory.AuthenticationServerComplete.UninstallPrerequisites.AsParallel().ForAll(task => {
                    task.Execute();

                    if (task.Outcome != TaskOutcome.Success) {
                        lock(resultsLock) {
                            warningMsgs += string.Format("{0} prerequisite needed for removing all data ({1})\r\n", task.Title, task.AllMessages);
                            if (task.Outcome == TaskOutcome.Failure)
                                wasFailure = true;
                        }
                    }
                });

                // Allowed can still carry text. A task whose outcome is neither Success nor
                // Failure gives (true, "<title> prerequisite needed ..."), and a single Failure
                // makes the flag false.
                return Tuple.Create(!wasFailure, warningMsgs);
            }
            catch (Exception ex) {
                // Exceptions thrown by tasks inside ForAll reach this handler wrapped in an
                // AggregateException. Any error from the server lookup also lands here.
                Logger.Error(ex, "Cannot determine whether complete uninstall can be performed");
                return Tuple.Create(false, "Cannot determine whether complete uninstall can be performed. Check logs for more details.");
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Determines whether installing the specified features requires present
        /// authentication server features for configuring the integration
        /// </summary>
        public static bool InstallingFeaturesNeedingCorePresenceCheck(List<string> featuresToInstall)
        {
            // When the server is installed in the same run, no presence check is needed.
            if (featuresToInstall.Contains("Core_Service")) {
                // Returning false here also means the Ping Core prerequisite is not needed.
                Logger.Trace("Authentication server will be present, no need to check");
                return false;
            }

            var featuresNeedingCorePresence = new List<string>() {
                "Core_Service",
                "Reports_Elasticsearch"
            };
            // True when any feature other than the server and Reports_Elasticsearch is requested;
            // an empty list gives false.
            return featuresToInstall.Except(featuresNeedingCorePresence).Count() > 0;
        }

        public static bool AddingFeaturesNeedingIntegrationConfig(List<string> featuresToInstall, List<string> featuresCurrentlyPresent)
        {
            // Integration config is skipped if the server is being installed now or is already
            // present.
            if (featuresToInstall.Contains("Core_Service") || featuresCurrentlyPresent.Contains("Core_Service"))
            {
                Logger.Trace("Authentication server is or will be present, no need for integration config");
                return false;
            }

            // Integration config is asked only once: if an installed feature already needed it, it
            // is considered done.
            if (featuresCurrentlyPresent.Any(FeatureNeedsIntegrationConfig)) {
                Logger.Trace("There is already some feature installed which needed integration config, so the integration config is complete");
                return false;
            }
            
            // Any feature outside the three excluded names triggers it. For example,
            // ["Radius_Server"] gives true, while ["Management_Tools", "Reports_Elasticsearch"]
            // gives false.
            bool result = featuresToInstall.Any(FeatureNeedsIntegrationConfig);
            
            Logger.Trace("Needs integration config: {0}", result);
            return result;
        }
        
        /// <summary>
        /// Only three names are excluded. Any other string, including an unknown or misspelled one,
        /// counts as needing integration config.
        /// </summary>
        private static bool FeatureNeedsIntegrationConfig(string feature)
        {
            if (feature == "Core_Service")
                return false;

            if (feature == "Management_Tools")
                return false;

            if (feature == "Reports_Elasticsearch")
                return false;

            return true;
        }
    }
}
