/*
 * Holds fixed identifiers for the ADFS adapter: its assembly name, public key token, registered
 * name and full type name.
 */
namespace WELVALIA.Constants
{
	public class ADFSAdapterConstants
	{
		public const string AssemblyName = "WELVALIA.ADFSAdapter";
		public const string PublicKeyToken = "7cbe403b0553565b";
		public const string RegisteredName = "alrilix_adfs_adapter";
		public const string AdapterTypeName = "WELVALIA.ADFSAdapter.Adapter";
	}
}
