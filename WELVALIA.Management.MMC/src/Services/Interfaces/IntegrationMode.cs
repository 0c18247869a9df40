/*
 * Integration modes whose StringValue texts run one above each member's numeric value:
 * ActiveDirectory is 0 but "1".
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces {
  public enum IntegrationMode {
    [StringValue("1")]
    ActiveDirectory,
    [StringValue("2")]
    Database
  }
}
