#pragma warning disable 1591
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Pelvefen {

  #region Enums
  /// <summary>
  /// ErrorDomain describes the server part responsible for the given error
  /// </summary>
  public enum ErrorDomain {
    /// <summary>
    /// The server-side part responsible for communication between client and servers
    /// </summary>
    [pbr::OriginalName("GAT")] Gat = 0,
    /// <summary>
    /// The server-side part responsible for mapping entitlements to product features
    /// </summary>
    [pbr::OriginalName("LBS")] Lbs = 1,
    /// <summary>
    /// The server-side part responsible for storing licensing information,
    /// assigning licenses and enforcing product feature usage over activated licenses
    /// </summary>
    [pbr::OriginalName("LIC")] Lic = 2,
    /// <summary>
    /// The server-side part responsible for maintaining user identity, provisioning access to user data
    /// </summary>
    [pbr::OriginalName("IDV")] Idv = 3,
  }

  #endregion

}
#endregion Designer generated code
