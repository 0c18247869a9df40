#pragma warning disable 1591
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Zalsarel {

  #region Enums
  /// <summary>
  /// DateType for multi language use
  /// </summary>
  public enum DateType {
    /// <summary>
    /// There should be no contexts with this value
    /// </summary>
    [pbr::OriginalName("NO")] No = 0,
    /// <summary>
    /// Date Time format is valid for this context
    /// </summary>
    [pbr::OriginalName("DATE_TIME")] DateTime = 2,
    /// <summary>
    /// Language format
    /// </summary>
    [pbr::OriginalName("LANGUAGE")] Language = 3,
  }

  /// <summary>
  /// ZALSAREL region values. These could be regions definition or user roles. 
  /// </summary>
  public enum Region {
    /// <summary>
    /// default ZALSAREL region
    /// </summary>
    [pbr::OriginalName("DEFAULT")] Default = 0,
    /// <summary>
    /// EU_NORAM - whitelabel, partner, main region for SOLVEREN
    /// </summary>
    [pbr::OriginalName("EU_NORAM")] EuNoram = 1,
    /// <summary>
    /// Whitelabel, Partner, ALC administration role.
    /// Valid for Africa, India, Middle East, Pakistan, Sri Lanka and Central Asia
    /// </summary>
    [pbr::OriginalName("AFRICA")] Africa = 2,
    /// <summary>
    /// Whitelabel, Partner administration role.
    /// Valid for LATAM
    /// </summary>
    [pbr::OriginalName("LATAM")] Latam = 3,
    /// <summary>
    /// Whitelabel, Partner administration role.
    /// Valid for Australia, New Zeland, Japan and Korea
    /// </summary>
    [pbr::OriginalName("AU_OCEANIA")] AuOceania = 4,
    /// <summary>
    /// whitelabel, partner, other Asia administration role
    /// </summary>
    [pbr::OriginalName("ME_APAC")] MeApac = 5,
  }

  #endregion

}
#endregion Designer generated code
