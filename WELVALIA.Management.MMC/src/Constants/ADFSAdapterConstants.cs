/*
 * Names the ADFS adapter for loading and registration: its assembly name, full type name,
 * registered name and public key token.
 */
namespace WELVALIA.Constants
{
    public class ADFSAdapterConstants
    {
        public const string AssemblyName = "WELVALIA.ADFSAdapter";

        public const string AdapterTypeName = "WELVALIA.ADFSAdapter.Adapter";

        public const string RegisteredName = "alrilix_adfs_adapter";

        public const string PublicKeyToken = "7cbe403b0553565b";
    }
}
