/*
 * Component kinds with UNKNOWN first, so an unset value reads as UNKNOWN.
 */
namespace WELVALIA.Services.Interfaces
{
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
