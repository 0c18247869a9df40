/*
 * Probes the environment before installation and adds whatever still has to be installed to a
 * shared prerequisite list. ExecuteInternal runs three independent checks in turn: one through DNS
 * for another Core service, and two through the domain helper for the schema extension and for
 * Core data. A check that throws is logged and its flag is left unchanged, and in no-domain-admin
 * mode any false flag is forced to true. It then appends the Core component prerequisites and the
 * schema extension prerequisites to the list given to the constructor, in that order.
 * CoreInstalled reports the combined result only after the task has completed.
 */
using System;
using System.Collections.Generic;

using WELVALIA.Core;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Network.Dns;

using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites {
    public class DetectCoreAndAddMorePrereqsPrereq : PrerequisiteBase {
        
        private readonly DomainHelper _domainHelper;
        /// <summary>
        /// This is the caller's own list, not a copy. ExecuteInternal appends to it, so callers
        /// find the new tasks in the same list after this task runs.
        /// </summary>
        private readonly List<ITask> _existingPrereqs;

        private bool _coreExists = false;
        private bool _schemaExtended = false;
        private bool _coreDataExist = false;
        private readonly DnsHelper _dnsHelper;
        private readonly bool _noDomainAdminMode;

        public DetectCoreAndAddMorePrereqsPrereq(DomainHelper domainHelper, List<ITask> existingPrereqs, bool noDomainAdminMode) {
            _domainHelper = domainHelper;
            _existingPrereqs = existingPrereqs;
            
            _dnsHelper = new DnsHelper();
            _noDomainAdminMode = noDomainAdminMode;
        }

        public override string Title {
            get { return "Installation environment"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal() {
            Logger.Trace("Checking for existing Core service...");
            try {
                // An exception here leaves _coreExists at its current value, which is false on the
                // first run. A failing DNS query is therefore treated as no Core found.
                _coreExists = _dnsHelper.SrvRecordForOtherCoreExists_CheckOnlyUsingStandardDnsQuery();
            } catch (Exception e) {
                Logger.ErrorException("Exception while checking for existing Core:", e);
            }
            // In no-domain-admin mode every missing result is assumed present, so no Core,
            // management tool or schema tasks are added.
            if (!_coreExists && _noDomainAdminMode) {
                Logger.Warn("Assuming core exists (because no domain admin mode).");
                _coreExists = true;
            }
                        
            Logger.Trace("Checking if schema up to date...");
            try {
                _schemaExtended = _domainHelper.SchemaHasBeenExtended();
            } catch (Exception e) {
                Logger.ErrorException("Exception while checking if schema up to date:", e);
            }
            if (!_schemaExtended && _noDomainAdminMode) {
                Logger.Warn("Assuming schema is up to date (because no domain admin mode).");
                _schemaExtended = true;
            }

            Logger.Trace("Checking if Core data exist...");
            try {
                _coreDataExist = _domainHelper.CoreDataExist();
            } catch (Exception e) {
                Logger.ErrorException("Exception while checking if Core data exist:", e);
            }
            if (!_coreDataExist && _noDomainAdminMode) {
                Logger.Warn("Assuming core data exist (because no domain admin mode).");
                _coreDataExist = true;
            }
            
            Logger.Trace("Adding additional tasks...");
            _existingPrereqs.AddRange(GetCoreTasks());
            _existingPrereqs.AddRange(GetSchemaTasks());
            return Success;
        }

        private IEnumerable<ITask> GetSchemaTasks() {
            // Schema tasks are skipped only when both the schema extension and the Core data were
            // found. A schema that is extended but has no Core data still gets them.
            if (_schemaExtended && _coreDataExist) {
                // we dont need to add schema extensions that were already extended
                // this may happen if user installed AS after core was already installed
                // note that we do not detect whether current +/- the same schema extensions were extendedso
                // for example if we add new schema extensions with some AS product update, these extensions
                // will be lost if you install AS products and then try to update core later
                return new List<ITask>();
            }
            return InstallableComponentFactory.SchemaExtensions.Prerequisites;
        }

        private IEnumerable<ITask> GetCoreTasks() {
            var tasks = new List<ITask>();
            // Authentication server and management tool prerequisites are added together, and only
            // when no other Core was detected.
            if (!_coreExists) {
                tasks.AddRange(InstallableComponentFactory.AuthenticationServer.Prerequisites);
                tasks.AddRange(InstallableComponentFactory.ManagementTools.Prerequisites);
            }
            return tasks;
        }

        public bool CoreInstalled {
            get {
                // The flags mean nothing until ExecuteInternal has run, so reading this property
                // earlier throws.
                if (State != TaskState.Complete) {
                    throw new InvalidOperationException("Unable to determine whether Core is installed if the task has not been completed.");
                }
                return _coreExists && _schemaExtended && _coreDataExist;
            }
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    }

}
