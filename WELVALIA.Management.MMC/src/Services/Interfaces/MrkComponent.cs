/*
 * Components tagged with StringValue display names; WINDOWS_LOGIN is fixed at 0 and the rest
 * follow in order, so these numbers differ from PushComponent's, where WINDOWS_LOGIN is 0x0A.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces
{
    public enum MrkComponent
    {
        [StringValue("Windows Login")]
        WINDOWS_LOGIN = 0,
        [StringValue("RDP")]
        RDP,  
        [StringValue("Outlook Web App")]
        IIS_OWA,
        [StringValue("Exchange Control Panel")]
        IIS_OWA_CtrlPanel,
        [StringValue("SharePoint")]
        IIS_Sharepoint,
        [StringValue("Remote Web Access")]
        IIS_RWA,
        [StringValue("Dynamics CRM")]
        IIS_Dynamics,
        [StringValue("Remote Desktop Web Access")]
        IIS_RDWEB,
        /// <summary>
        /// RADIUS is 8 here, after the IIS members, while PushComponent's RADIUS is 2, so numbers
        /// cannot be cast between the two.
        /// </summary>
        [StringValue("RADIUS")]
        RADIUS,
        [StringValue("AD FS")]
        ADFS_ADAPTER
    }
}
