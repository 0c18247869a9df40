using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Network.Dns;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Checks whether a Core SRV record is available using a standard DNS query and, if no Core exists,
    /// adds the Core prerequisites to the existing prerequisite list.
    /// </summary>
    public class DetectADCoreAndAddMorePrereqsPrereq : DetectCoreAndAddMorePrereqsPrereqBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DomainHelper _domainHelper;
        private readonly InstallableComponentFactory _installableComponentFactory;
        private readonly List<ITask> _existingPrereqs;
        private bool _coreExists;
        private readonly DnsHelper _dnsHelper;
        private readonly bool _noDomainAdminMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectADCoreAndAddMorePrereqsPrereq"/> class.
        /// </summary>
        public DetectADCoreAndAddMorePrereqsPrereq(DomainHelper domainHelper, InstallableComponentFactory installableComponentFactory, List<ITask> existingPrereqs, bool noDomainAdminMode)
        {
            _domainHelper = domainHelper;
            _installableComponentFactory = installableComponentFactory;
            _existingPrereqs = existingPrereqs;
            _dnsHelper = new DnsHelper();
            _noDomainAdminMode = noDomainAdminMode;
        }

        /// <summary>
        /// Executes the task and reports task status.
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            Logger.Trace("Checking for existing Core service...");
            try
            {
                // A DNS query failure is logged and leaves _coreExists false, so the Core
                // prerequisites are then added as if no Core were present.
                _coreExists = _dnsHelper.SrvRecordForOtherCoreExists_CheckOnlyUsingStandardDnsQuery();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception while checking for existing Core.");
            }

            // Without domain admin rights the Core cannot be set up here, so an existing Core is
            // assumed and no Core prerequisites are added.
            if (!_coreExists && _noDomainAdminMode)
            {
                Logger.Warn("Assuming core exists (because no domain admin mode).");
                _coreExists = true;
            }

            Logger.Trace("Adding additional tasks...");
            // Appends to the caller's list while prerequisites are being run, so the caller must
            // let that list grow after this task executes.
            _existingPrereqs.AddRange(GetCoreTasks());

            return TaskBase.Success;
        }

        private IEnumerable<ITask> GetCoreTasks()
        {
            var tasks = new List<ITask>();
            if (!_coreExists)
            {
                tasks.AddRange(_installableComponentFactory.AuthenticationServerBasic.Prerequisites);
                tasks.AddRange(_installableComponentFactory.ManagementTools.Prerequisites);

                // Except relies on ITask equality, so the factory must return the same instances
                // that the component prerequisite lists hold for these port checks to be removed.
                tasks = tasks.Except(GetPrerequisitesWhichNeedConfigurationFirst()).ToList();
            }
            return tasks;
        }

        /// <summary>
        /// Port checks depend on ports chosen later in configuration, so they cannot run at this
        /// stage.
        /// </summary>
        private static List<ITask> GetPrerequisitesWhichNeedConfigurationFirst()
        {
            return new List<ITask>
            {
                PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>(), PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>()
            };
        }

        /// <summary>
        /// Informs whether a core installation was detected by the prereq check.
        /// If the prereq is not finished yet, calling this method will throw InvalidOperationException
        /// </summary>
        public override bool CoreInstalled
        {
            get
            {
                // _coreExists is only meaningful after ExecuteInternal has run, hence the guard.
                if (State != TaskState.Complete)
                {
                    throw new InvalidOperationException("Unable to determine whether Core is installed if the task has not been completed.");
                }
                return _coreExists;
            }
        }
    }
}
