/*
 * Builds a master recovery key salt from the computer key and component type. For example, "PC1"
 * with a non-classic type "X" gives "PC1:n:X".
 */
using WELVALIA.Services.Interfaces;

namespace WELVALIA.Core.MasterRecoveryKey
{
	internal static class MrkSalt
	{
		internal static string CreateSalt(string computerKey, string componentType)
		{
			if (DefaultComponentTypesConversions.IsClassicComponentType(componentType))
			{
				return computerKey + ":" + DefaultComponentTypesConversions.ToMrkComponent(componentType);
			}
			return computerKey + ":" + "n" + ":" + componentType;
		}
	}
}
