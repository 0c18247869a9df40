/*
 * Managed form of the Windows LSA object attributes structure; default sequential layout keeps its
 * fields in the native order.
 */
using System;

namespace WELVALIA.Utilities.Network {
    internal struct LSA_OBJECT_ATTRIBUTES {
        internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }
}
