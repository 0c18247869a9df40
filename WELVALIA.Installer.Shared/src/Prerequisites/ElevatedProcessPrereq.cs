/*
 * Fails unless the UAC helper reports that the process is an administrator or can become one. Any
 * exception from that check becomes a failure carrying the exception's message.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites {

    public class ElevatedProcessPrereq : PrerequisiteBase {

        public override string Title { get { return "Installer elevation"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal() {
            try {
                UacHelper.UacResult iAdmin = UacHelper.CheckIfIsAdmin();
                // CAN_BE_ADMIN also passes, so a process that is not yet elevated but could be is
                // accepted.
                if (
                    iAdmin != UacHelper.UacResult.IS_ADMIN &&
                    iAdmin != UacHelper.UacResult.CAN_BE_ADMIN
                ) {
                    return Failure("The installer is not running in Elevated mode.");
                }
            } catch (Exception e) {
                return Failure(e.Message);
            }
            return Success;
        }
    }
}
