/*
 * Adds or removes a file-system permission for one account on the computer config file. Any
 * exception, including the one for an unhandled action, becomes a Failure result carrying the
 * component title and the exception message instead of propagating.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Config;
using JetBrains.Annotations;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    internal class GrantComputerConfigPermissionsTask : PostApplyTaskBase
    {
        public enum Action
        {
            Enable, // add rw permission to component account
            Disable // remove rw permission to component account
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _componentTitle;
        private readonly Action _action;
        private readonly string _account;

        /// <summary>
        /// The ADFS factories pass the AD FS service account here, reduced with
        /// DomainHelper.ExtractUsername when it ends in "$". componentTitle only appears in the
        /// title and in the failure text.
        /// </summary>
        public GrantComputerConfigPermissionsTask(string componentTitle, Action action, [NotNull] string account)
        {
            _componentTitle = componentTitle;
            _action = action;
            _account = account;
        }

        public override string Title
        {
            get { return string.Format("{0} {1} - configure computer config permission", _componentTitle, _action == Action.Enable ? "activation" : "deactivation"); }
        }

        protected override Tasks.TaskBase.ResultWrapper ExecuteInternal()
        {
            // The try block covers both permission calls and the unhandled-action throw, so this
            // method does not throw.
            try
            {
                Logger.Trace("Account: {0}", _account);
                if (_action == Action.Enable)
                {
                    FileSystemPermissionsBase.Add(WELVALIAConstants.ComputerConfigFile, _account);
                }
                else if (_action == Action.Disable)
                {
                    FileSystemPermissionsBase.Remove(WELVALIAConstants.ComputerConfigFile, _account);
                }
                else
                {
                    throw new Exception("Action not handled");
                }
                return Success;
            }
            catch (Exception ex)
            {
                return Failure($"Unable to configure computer config permission for {_componentTitle}. Error: {ex.Message}");
            }
        }
    }
}
