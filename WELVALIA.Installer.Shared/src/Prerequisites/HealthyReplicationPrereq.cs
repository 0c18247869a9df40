/*
 * Asks the directory to refresh its schema cache, then syncs the schema and refreshes the current
 * schema object, to confirm that replication works. Any exception is only a warning, so setup can
 * go on. The uninstall subclass runs the same steps and wraps the title and result through the
 * base helpers.
 */
using System;
using WELVALIA.Utilities.Network;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Replicates the AD Schema
    /// </summary>
    public class HealthyReplicationPrereq : PrerequisiteBase
    {

        private readonly DomainHelper _domainHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Constructors
        public HealthyReplicationPrereq(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }
        #endregion

        #region Prerequisite
        public override string Title
        {
            get
            {
                return "Active Directory replication";
            }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                using (var rootDseEntry = _domainHelper.GetDirectoryEntry("RootDSE"))
                {
                    // Writing schemaUpdateNow on RootDSE and committing it asks the domain
                    // controller to reload its schema cache. CommitChanges is needed, because
                    // without it nothing is sent.
                    rootDseEntry.Properties["schemaUpdateNow"].Value = 1;
                    rootDseEntry.CommitChanges();
                }

                Logger.Trace("Schema cache refreshed.  Syncing schema programatically");
                // The sync runs only after the cache refresh, so it works from the reloaded
                // schema.
                _domainHelper.Schema.SyncAdSchema();
                // Refreshes the client-side view of the current schema, so that later reads in
                // this process see the synced schema.
                System.DirectoryServices.ActiveDirectory.ActiveDirectorySchema.GetCurrentSchema().RefreshSchema();
                Logger.Debug("Replication seems to be functional.");
                return TaskBase.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while attempting to replicate Active Directory schema");
                // A warning and not a failure: a replication problem is reported, but setup is not
                // stopped.
                return TaskBase.Warning("Unable to synchronize Active Directory schema. This can cause later problems. Verify that the domain replication topology is healthy. Ensure that \"repadmin /syncall\" and replication using Active Directory Sites and Services succeeds.");
            }
        }
        #endregion
    }

    /// <summary>
    /// Wrapper around HealthyReplicationPrereq prereq providing Title and Result marked with uninstall.
    /// </summary>
    public class HealthyReplicationPrereq_Uninstall : HealthyReplicationPrereq
    {
        /// <summary>
        /// Passes the same DomainHelper to the base class, so the checks are identical and only the
        /// labels differ.
        /// </summary>
        public HealthyReplicationPrereq_Uninstall(DomainHelper domainHelper)
            : base(domainHelper)
        {
        }

        public override string Title
        {
            get { return WrapTitleUninst(base.Title); }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return WrapResultUninst(base.ExecuteInternal());
        }
    }
}
