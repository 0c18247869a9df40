/*
 * Runs a role check for the old API services and turns a thrown failure into an HTTP status and a
 * false result instead of an exception.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System;
using System.Net;
using System.ServiceModel.Web;

namespace WELVALIA.Core.Api.Helpers
{
    using NLog = global::NLog;

    internal static class OldApiHelpers
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Calls the action with true. A refused access or failed second factor sets 403, any other
        /// exception sets 500, and both return false. True means the action completed without
        /// throwing.
        /// </summary>
        public static bool VerifyRole(Action<bool> action)
        {
            try
            {
                action(true);
            }
            catch (Exception e) when (e is WelvaliaNoAccessException || e is WelvaliaFailed2FA)
            {
                WebOperationContext context = WebOperationContext.Current;
                if (context != null) //Will be null during unit testing
                {
                    context.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                }
                return false;
            }
            catch (Exception)
            {
                WebOperationContext context = WebOperationContext.Current;
                if (context != null) //Will be null during unit testing
                {
                    context.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                }
                return false;
            }

            return true;
        }
    }
}
