/*
 * Defines the auth protocol types and several parallel enums that name the same protected
 * components for different uses. WhitelistComponent is a bit-flag set. MrkComponent and
 * PushComponent are sequential enums with display texts. WebAppKeys maps web apps to key strings,
 * and CompatibilityComponent lists component kinds without texts. Because member order differs
 * between the enums, like-named members do not share numeric values.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using System;

namespace WELVALIA.Services.Interfaces
{
    /// <summary>
    /// Plaintext is 0, so it is the default value of an unassigned AuthProtocolType.
    /// </summary>
    public enum AuthProtocolType
    {
        Plaintext,
        MsChapV2
    }

    /// <summary>
    /// Each component takes its own bit, so sets combine with OR: RDP | RADIUS is 3, and
    /// ADFS_ADAPTER is 256.
    /// </summary>
    [Flags]
    public enum WhitelistComponent
    {
        NONE = 0,
        RDP = 1 << 0,
        RADIUS = 1 << 1,
        IIS_OWA = 1 << 2,
        IIS_OWA_CtrlPanel = 1 << 3,
        IIS_Sharepoint = 1 << 4,
        IIS_RWA = 1 << 5,                     
        IIS_Dynamics = 1 << 6,
        IIS_RDWEB = 1 << 7,
        ADFS_ADAPTER = 1 << 8
    }

    /// <summary>
    /// Members number from 0 in declaration order: IIS_OWA is 2 here, 3 in PushComponent and 4 in
    /// WhitelistComponent. A plain integer cast between these enums therefore does not map
    /// like-named members.
    /// </summary>
    public enum MrkComponent
    {
        [StringValue("Windows Login")]
        WINDOWS_LOGIN,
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
        [StringValue("RADIUS")]
        RADIUS,
        [StringValue("AD FS")]
        ADFS_ADAPTER
    }

    /// <summary>
    /// NONE is 0 and WINDOWS_LOGIN comes last with value 10. RADIUS is 2 here but 8 in
    /// MrkComponent.
    /// </summary>
    public enum PushComponent
    {
        [StringValue("None")]
        NONE = 0,
        [StringValue("Remote Desktop")]
        RDP,
        [StringValue("RADIUS")]
        RADIUS,
        [StringValue("Exchange")]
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
        [StringValue("AD FS")]
        ADFS_ADAPTER,
        [StringValue("Windows Login")]
        WINDOWS_LOGIN,
    }

    /// <summary>
    /// Some key strings differ from member names: Dynamics maps to "DynamicsCRM", RdWeb to "RDWeb"
    /// and Rwa to "RemoteWebAccess".
    /// </summary>
    public enum WebAppKeys
    {
        [StringValue("Exchange")]
        Exchange,
        [StringValue("ExchangeControlPanel")]
        ExchangeControlPanel,
        [StringValue("RDWeb")]
        RdWeb,
        [StringValue("SharePoint")]
        SharePoint,
        [StringValue("DynamicsCRM")]
        Dynamics,
        [StringValue("RemoteWebAccess")]
        Rwa
    }

    /// <summary>
    /// No StringValue texts are attached here, and UNKNOWN is 0, the default for an unassigned
    /// value.
    /// </summary>
    public enum CompatibilityComponent
    {
        UNKNOWN,
        MMC,
        ADUC,
        CREDENTIAL_PROVIDER_PROXY,
        IIS_FILTER,
        RADIUS,
        ADFS_ADAPTER,
        SETUP
    }
}
