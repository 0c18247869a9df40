/*
 * A single AD FS version, ADFS3, whose string value is "3".
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.Utilities
{
	public enum ADFSVersion
	{
		[StringValue("3")]
		ADFS3
	}
}
