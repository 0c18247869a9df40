/*
 * Names seven kinds of computer list the management code can tell apart.
 */
namespace WELVALIA.Management.MMC.Computers
{
  public enum ComputerListType
  {
    LocalWindowsLogin,

    RemoteDesktopLogin,

    ADFS3,

    SharePoint,

    RDWebAccess,

    DynamicsCRM,

    RemoteWebAccess
  }
}
