/*
 * Records whether an application is installed, using two variants that share an abstract base. The
 * base holds the registration id, display name and action, and builds the title. The web variant
 * calls WebAppRegistryUtil and the AD FS variant calls ADFSRegistryUtil. Enable passes the full
 * registration info, and any other action disables.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.PostApply
{
    public abstract class UpdateAppInstalledStatusTask : PostApplyTaskBase
    {
        public enum Action
        {
            Enable,
            Disable
        }
        protected readonly string _appRegId;
        protected readonly string _appName;
        protected readonly Action _action;

        protected UpdateAppInstalledStatusTask(string appRegId, string appName, Action action)
        {
            _appRegId = appRegId;
            _appName = appName;
            _action = action;
        }

        public override string Title
        {
            get { return string.Format("Setting {0} status to {1}.", _appName, _action == Action.Enable ? "installed" : "uninstalled"); }
        }
    }

    public class UpdateWebAppInstalledStatusTask : UpdateAppInstalledStatusTask
    {
        private readonly WebAppRegistrationInfo _regInfo;

        public UpdateWebAppInstalledStatusTask(string appRegId, string appName, WebAppRegistrationInfo regInfo, Action action)
            : base(appRegId, appName, action)
        {
            _regInfo = regInfo;
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (_action == Action.Enable)
            {
                // Enable hands over the whole WebAppRegistrationInfo and Disable uses only its
                // WebRoot, so regInfo must be non-null for either action.
                WebAppRegistryUtil.Enable(_appRegId, _regInfo);
            }
            else
            {
                WebAppRegistryUtil.Disable(_appRegId, _regInfo.WebRoot);
            }
            return Success;
        }
    }

    public class UpdateADFSInstalledStatusTask : UpdateAppInstalledStatusTask
    {
        private readonly ADFSRegistrationInfo _regInfo;

        public UpdateADFSInstalledStatusTask(string appRegId, string appName, ADFSRegistrationInfo regInfo, Action action)
            : base(appRegId, appName, action)
        {
            _regInfo = regInfo;
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (_action == Action.Enable)
            {
                ADFSRegistryUtil.Enable(_appRegId, _regInfo);
            }
            else
            {
                // Disabling needs only the registration id; the stored ADFSRegistrationInfo is
                // read only on Enable.
                ADFSRegistryUtil.Disable(_appRegId);
            }
            return Success;
        }
    }
}
