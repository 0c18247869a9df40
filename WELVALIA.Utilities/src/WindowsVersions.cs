using WELVALIA.Services.Interfaces;

namespace WELVALIA.Utilities {
    /// <summary>
    /// Source: http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx,
    /// as well as all known other Windows OS version build numbers up to Windows 8.1 (outdated).
    /// </summary>
    public enum WindowsVersions : int {
        /// <summary>
        /// The major version times 100 plus the minor version: 6.3 becomes 603.
        /// </summary>
        Win2012R2 = 6 * 100 + 3
    }
}
