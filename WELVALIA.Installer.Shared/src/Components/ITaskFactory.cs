/*
 * Gives access to the post-install task factories for web apps and AD FS.
 */
using WELVALIA.Installer.Shared.PostApply;

namespace WELVALIA.Installer.Shared.Components
{
	internal interface ITaskFactory
	{
		WebAppTaskFactory WebApp { get; }
		ADFSTaskFactory ADFS { get; }
	}
}
