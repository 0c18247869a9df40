using System;
using System.DirectoryServices.ActiveDirectory;
using WELVALIA.Utilities.Network;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Checks to see if the functional schema master can be contacted for installations
    /// </summary>
    public class FunctionalSchemaMasterPrereq : PrerequisiteBase
    {
        private readonly DomainHelper _domainHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "Functional Schema Master"; } }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public FunctionalSchemaMasterPrereq(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// Contacts the schema master and checks that it is online
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                // Reading CurrentTime forces a round trip to the schema master, so reaching it
                // proves it is online; the value is only logged.
                var schemaMaster = _domainHelper.DomainSchemaMaster;
                var up2Date = schemaMaster.CurrentTime;
                Logger.Debug("Schema master is " + schemaMaster.Name +
                          " and current time is " + up2Date.ToString());
                return TaskBase.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while locating functional Schema Master.");
                return TaskBase.Failure("Unable to locate a functional Active Directory Schema Master.");
            }
        }
    }

    /// <summary>
    /// Wrapper around FunctionalSchemaMaster prereq providing Title and Result marked with uninstall.
    /// </summary>
    public class FunctionalSchemaMasterPrereq_Uninstall : FunctionalSchemaMasterPrereq
    {
        /// <summary>
        /// Same schema master check run during uninstall, marked as such.
        /// </summary>
        public FunctionalSchemaMasterPrereq_Uninstall(DomainHelper domainHelper)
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
