/*
 * Lets installer tools register the snap-in through SnapInInstaller.
 */
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC
{
    [RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    { }
}
