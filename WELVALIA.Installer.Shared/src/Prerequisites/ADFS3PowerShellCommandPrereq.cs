/*
 * Checks that PowerShell recognizes the AD FS cmdlet Get-AdfsAuthenticationProvider, and fails
 * with the given user text when it does not.
 */
namespace WELVALIA.Installer.Shared.Prerequisites
{
    class ADFS3PowerShellCommandPrereq : PowerShellCommandPrereq
    {
        public ADFS3PowerShellCommandPrereq()
            : base("Get-AdfsAuthenticationProvider", "AD FS configuration commands. Verify that AD FS is present before re-running setup.")
        {
        }

        public override string Title { get { return "AD FS"; } }
    }
}
