/*
 * Three levels, Needed, Optional or None, for web console admin credentials.
 */
namespace WELVALIA.Installer.Shared.Enums
{
	public enum WebConsoleAdminCredentialsStatus { Needed, Optional, None }
}
