/*
 * Helpers for a gRPC Status: NotAuthorized checks only for Unauthenticated, and Error formats it
 * as "timeout (code DeadlineExceeded).".
 */
using Grpc.Core;

namespace WELVALIA.Core.Licensing
{
    internal static class RpcStatusUtils
    {
        public static bool NotAuthorized(Status status)
        {
            return status.StatusCode == StatusCode.Unauthenticated;
        }

        public static string Error(Status status)
        {
            return $"{status.Detail} (code {status.StatusCode}).";
        }
    }
}
