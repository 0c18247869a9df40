using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces
{
    /// <summary>
    /// The push component.
    /// </summary>
    public enum PushComponent
    {
        /// <summary>
        /// No push component
        /// </summary>
        [StringValue("None")]
        NONE = 0x00,
        /// <summary>
        /// The windows rdp.
        /// </summary>
        [StringValue("Remote Desktop")]
        RDP = 0x01,
        /// <summary>
        /// The radius.
        /// </summary>
        [StringValue("RADIUS")]
        RADIUS = 0x02,
        /// <summary>
        /// The iis outlook web application.
        /// </summary>
        [StringValue("Exchange")]
        IIS_OWA = 0x03,
        /// <summary>
        /// The iis outlook web application control panel.
        /// </summary>
        [StringValue("Exchange Control Panel")]
        IIS_OWA_CtrlPanel = 0x04,
        /// <summary>
        /// The iis shared point.
        /// </summary>
        [StringValue("SharePoint")]
        IIS_Sharepoint = 0x05,
        /// <summary>
        /// The iis remote web access.
        /// </summary>
        [StringValue("Remote Web Access")]
        IIS_RWA = 0x06,
        /// <summary>
        /// The iis dynamics crm.
        /// </summary>
        [StringValue("Dynamics CRM")]
        IIS_Dynamics = 0x07,
        /// <summary>
        /// The IIS rd web access.
        /// </summary>
        [StringValue("Remote Desktop Web Access")]
        IIS_RDWEB = 0x08,
        /// <summary>
        /// The ADFS Adapter.
        /// </summary>
        [StringValue("AD FS")]
        ADFS_ADAPTER = 0x09,
        /// <summary>
        /// The windows login.
        /// </summary>
        [StringValue("Windows Login")]
        WINDOWS_LOGIN = 0x0A
    }
}
