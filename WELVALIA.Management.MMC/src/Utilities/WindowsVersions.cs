/*
 * Windows version enum with one member fixed at 603, so comparisons against it use that integer.
 */
namespace WELVALIA.Utilities {
    public enum WindowsVersions {
        Win2012R2 = 603
    }
}
