/*
 * Never blocks installation and inspects no system state: ExecuteInternal always returns a Warning
 * telling the user to restart right after Windows Login is installed.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class WindowsLoginRestartNeededPrereq : PrerequisiteBase
    {
        public override string Title => "Restart needed for Windows Login";

        protected override ResultWrapper ExecuteInternal()
        {
            return Warning("Your computer needs to be restarted immediately after installing Windows Login. Please make sure your computer is prepared for restart (e.g. no other users are logged in) and restart the computer after the installation finishes.");
        }
    }
}
