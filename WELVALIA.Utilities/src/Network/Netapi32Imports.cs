/*
 * Declares sequential-layout structs mirroring the Windows LSA_UNICODE_STRING and
 * LSA_OBJECT_ATTRIBUTES structures for native interop, so field order and types must match the
 * native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace WELVALIA.Utilities.Network {

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LSA_UNICODE_STRING {
        /// <summary>
        /// Length is in bytes, not characters.
        /// </summary>
        internal ushort Length;

        internal ushort MaximumLength;

        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Buffer;
    }

    internal struct LSA_OBJECT_ATTRIBUTES {
        internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }
}
