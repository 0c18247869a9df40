using Microsoft.ManagementConsole;
using System.ComponentModel;

namespace WELVALIA.Management.ADUC
{
	//now the assembly can be registered using installutil
	[RunInstaller(true)] 
	public class InstallUtilSupport : SnapInInstaller
	{
		/// <summary>
		/// installutil creates this installer through its public parameterless constructor.
		/// </summary>
		public InstallUtilSupport()
		{
		}
	}
}
