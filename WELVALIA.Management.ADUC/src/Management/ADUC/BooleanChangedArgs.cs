/*
 * Event arguments that carry a boolean's previous and new value, both set in the constructor and
 * read-only to handlers.
 */
using System;
using System.Windows.Forms;
using System.DirectoryServices;

namespace WELVALIA.Management.ADUC
{
    public class BooleanChangedArgs : EventArgs
    {
        public bool OldValue { get; private set; }
        public bool Value { get; private set; }
        
        public BooleanChangedArgs(bool oldValue, bool value)
        {
            OldValue = oldValue;
            Value = value;
        }
    }
}
