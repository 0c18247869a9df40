/*
 * Defines the two realm type names and an All array holding both.
 */
namespace WELVALIA.Constants
{
	public static class RealmTypes
	{
		public const string System = "system";
		public const string Auth = "auth";
		public static readonly string[] All = { System, Auth };
	}
}
