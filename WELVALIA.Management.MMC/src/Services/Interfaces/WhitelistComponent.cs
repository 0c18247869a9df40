/*
 * Flag set of whitelist components where each member is a distinct power of two, so values combine
 * by bitwise OR, e.g. RDP | RADIUS = 3.
 */
using System;

namespace WELVALIA.Services.Interfaces
{        
    /// <summary>
    /// Specifies whitelist component.
    /// </summary>
    [Flags]
    public enum WhitelistComponent
    {
        NONE = 0x00,  
        RDP = 0x01,
        RADIUS = 0x02,
        /// <summary>
        /// IIS_OWA is 0x04 here but 0x03 in PushComponent, so casting between them by number yields
        /// other members.
        /// </summary>
        IIS_OWA = 0x04,
        IIS_OWA_CtrlPanel = 0x08,
        IIS_Sharepoint = 0x10,
        IIS_RWA = 0x20,
        IIS_Dynamics = 0x40,
        IIS_RDWEB = 0x80,
        ADFS_ADAPTER = 0x100
    }
}
