/*
 * Checks calls to old methods against the compatibility level from which they are forbidden.
 */
namespace WELVALIA.Core.Services
{
    public interface IOldMethodsCallCheck
    {
        void CheckCanCallOldMethod(string componentType, string callerName, string machineName, int methodForbiddenSinceCompatibility);
    }

    public enum LogType
    {
        Unknown,
        RadiusUserNotFound
    }
}
