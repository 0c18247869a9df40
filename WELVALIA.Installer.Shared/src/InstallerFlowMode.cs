/*
 * InstallationModes is a bit-flag set, so UpgradeAll is 8|16 = 24 and All is 31; InstallerFlowMode
 * holds a single choice.
 */
using System;

namespace WELVALIA.Installer.Shared
{
	[Flags]
	public enum InstallationModes
	{
		None = 0,
		Install = (1 << 0),
		Modify = (1 << 1),
		Uninstall = (1 << 2),
		Upgrade26OrSooner = (1 << 3),
		Upgrade27OrLater = (1 << 4),
		UpgradeAll = Upgrade26OrSooner | Upgrade27OrLater,
		All = Install | Modify | Uninstall | UpgradeAll
	}

	public enum InstallerFlowMode
	{
		Unknown = 0,
		Install = 1,
		Upgrade = 2,
		Modify = 3,
		Uninstall = 4
	}
}
