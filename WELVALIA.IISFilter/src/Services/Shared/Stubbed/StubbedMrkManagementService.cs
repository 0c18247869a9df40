/*
 * Returns a hard-coded master recovery key for any user except "invalid", provided a computer key
 * is supplied. Both methods behave identically: mrkComponent is ignored and nothing is
 * invalidated.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedMrkManagementService : RetryableStubbedService, IMrkManagementService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public MRKwc GetMasterRecoveryKey(string userName, string computerKey, MrkComponent mrkComponent)
        {
            // The computer key check runs first, so a null or empty key returns null even for a
            // valid user.
            if (string.IsNullOrEmpty(computerKey))
            {
                return null;
            }

            if (userName == "invalid")
            {
                return null;
            }
            return new MRKwc { Key = "ABCD" };
        }

        /// <summary>
        /// Despite the longer name, this method returns exactly what GetMasterRecoveryKey returns
        /// for the same user and key.
        /// </summary>
        public MRKwc GetMasterRecoveryKeyAndInvalidateAfterLogin(string userName, string computerKey, MrkComponent? mrkComponent)
        {
            if (string.IsNullOrEmpty(computerKey))
            {
                return null;
            }

            if (userName == "invalid")
            {
                return null;
            }
            return new MRKwc { Key = "ABCD" };
        }
    }
}
