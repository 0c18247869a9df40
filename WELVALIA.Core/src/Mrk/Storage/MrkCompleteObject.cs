/*
 * Holds one stored recovery key together with the user, realm, component id and component type it
 * belongs to.
 */
namespace WELVALIA.Core.Mrk.Storage
{
	public class MrkCompleteObject
	{
		public string UserName { get; set; }

		public string UserRealm { get; set; }

		public string ComponentId { get; set; }

		public string ComponentType { get; set; }

		public MrkData Data { get; set; }
	}
}
