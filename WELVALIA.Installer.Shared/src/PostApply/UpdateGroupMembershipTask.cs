/*
 * A post-apply task that adds an account to, or removes it from, a directory group. A failure is
 * rethrown unless the task runs in no-domain-admin mode. In that mode it logs an instruction for
 * the manual step, naming the account SID and the group, and still returns Success.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    public class UpdateGroupMembershipTask : PostApplyTaskBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _appTitle;
        private readonly AlrilixAdAccount _account;
        private readonly AlrilixAdGroup _group;
        private readonly Action _action;
        private readonly bool _noDomainAdminMode;

        public enum Action
        {
            Add = 0,
            Remove = 1
        }

        public UpdateGroupMembershipTask(string appTitle, AlrilixAdAccount account, AlrilixAdGroup group, Action action, bool noDomainAdminMode)
        {
            _appTitle = appTitle;
            _account = account;
            _group = group;
            _action = action;
            _noDomainAdminMode = noDomainAdminMode;
        }

        public override string Title
        {
            get { return String.Format("Configuring {0} accounts", _appTitle); }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                if (_action == Action.Add)
                {
                    _group.AddAccount(_account);
                }
                else
                {
                    _group.RemoveAccount(_account);
                }
            }
            catch (Exception)
            {
                // Every exception type takes this path in this mode. For Add the log reads "Please
                // add the account <sid> to <group name> group manually using ADUC", and for Remove
                // it reads "remove ... from ...".
                if(_noDomainAdminMode)
                {
                    Logger.Info("(Manual configuration needed) Please {0} the account {1} {2} {3} group manually using ADUC.", _action == Action.Add ? "add" : "remove", _account.Sid, _action == Action.Add ? "to" : "from", _group.Name);
                }
                else
                {
                    throw;
                }
            }
            return Success;
        }
    }
}
