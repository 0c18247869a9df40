/*
 * Interop form of the Windows LSA_UNICODE_STRING; Length and MaximumLength count bytes, and Buffer
 * marshals as a UTF-16 string pointer.
 */
using System.Runtime.InteropServices;

namespace WELVALIA.Utilities.Network {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LSA_UNICODE_STRING {
        internal ushort Length;
        internal ushort MaximumLength;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Buffer;
    }
}
