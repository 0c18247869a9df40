/*
 * Compile-time constants naming the ADFS adapter's type, assembly, registration name and public
 * key token.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public class ADFSAdapterConstants
    {
        public const string AdapterTypeName = "WELVALIA.ADFSAdapter.Adapter";
        public const string AssemblyName = "WELVALIA.ADFSAdapter";
        public const string RegisteredName = "alrilix_adfs_adapter";
        public const string PublicKeyToken = "7cbe403b0553565b";
    }
}
