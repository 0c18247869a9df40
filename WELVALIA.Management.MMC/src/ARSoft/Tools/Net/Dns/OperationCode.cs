/*
 * DNS header operation codes stored as ushort; no member has value 3.
 */
using System;

namespace ARSoft.Tools.Net.Dns
{
    public enum OperationCode : ushort
    {
        Query = 0,
        [Obsolete]
        InverseQuery = 1,
        Status = 2,
        Notify = 4,
        Update = 5,
    }
}
