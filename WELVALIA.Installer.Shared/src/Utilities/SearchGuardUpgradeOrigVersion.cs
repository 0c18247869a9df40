/*
 * Names the versions an upgrade can start from, plus Unknown.
 */
namespace WELVALIA.Installer.Shared.Utilities
{
	public enum SearchGuardUpgradeOrigVersion { Search_guard_23_2, Search_guard_37_1_0, Search_guard_53_8_0, Unknown }
}
