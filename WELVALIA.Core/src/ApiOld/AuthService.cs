/*
 * Implements the older authentication API: every request is resolved in the integrated realm and
 * passed to the authentication service, and every outcome comes back as an IResponse built by
 * ResponseHelper. Start2Fa begins two-factor authentication for a username and reports which OTP
 * types are available. Authenticate then checks the OTP and reports only whether it succeeded. A
 * null request body becomes a 400 response. Other exceptions are logged and turned into a response
 * built from the exception, so callers get a response object rather than a thrown exception.
 */
using System;
using System.Linq;
using System.Net;
using WELVALIA.Services.Interfaces.ApiOld;
using WELVALIA.Core.ApiOld.Helpers;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.Extensions;
using WELVALIA.Services.Interfaces.ApiEnumsOld;

namespace WELVALIA.Core.ApiOld
{
    /// <summary>
    /// Business logic for the older authentication API. Every user is resolved in the integrated
    /// realm, and failures come back as response objects rather than thrown exceptions.
    /// </summary>
    public class AuthService : IAuthService
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IStatisticsService _statisticsService;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Private overload used by the public Authenticate below, which always passes the
        /// integrated realm.
        /// </summary>
        private AuthResult Authenticate(UserRealm realm, string username, string otp)
        {
            // Allows SMS, soft-token OTP and hard-token OTP, but not push, because this API only
            // accepts an OTP value.
            CoreAuthParameters authParams = new CoreAuthParameters(
                realm,
                username,
                otp)
            {
                SmsOtpAllowed = true,
                SoftTokenOtpAllowed = true,
                SoftTokenPushAllowed = false,
                HardTokenOtpAllowed = true,
            };

            return _authenticationService.AuthenticateOwa(authParams, false);
        }

        public AuthService(IAuthenticationService authenticationService,
            IStatisticsService statisticsService)
        {
            this._authenticationService = authenticationService;
            this._statisticsService = statisticsService;
        }

        /// <summary>
        /// Answers true without checking anything; the call only leaves a trace log entry.
        /// </summary>
        public bool SanityCheck()
        {
            Logger.Trace("Calling auth API SanityCheck method");
            return true;
        }

        /// <summary>
        /// Like SanityCheck, this always returns true and performs no real check.
        /// </summary>
        public bool SecurityCheck()
        {
            Logger.Trace("Calling auth API SecurityCheck method");
            return true;
        }

        public IResponse Start2Fa(Start2FaRequest request)
        {
            Logger.Trace("Calling auth API Start2Fa method");
            // A missing body is answered with 400 Bad Request and no call reaches the
            // authentication service.
            if (request == null)
            {
                Logger.Info("AuthAPI:Start2Fa; Request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }

            try
            {
                UserRealm_WithAutoRegParams realm = StandardRealms.IntegratedRealm; //HISEC-7999: removed previously existing support for old few realms
                // No OTP is given here because this call only starts 2FA; Authenticate is the call
                // that takes one.
                CoreAuthParameters parameters = new CoreAuthParameters(realm, request.username, null);

                // Starts 2FA for the user and returns only the list of OTP types available,
                // converted to the older enum.
                return ResponseHelper.CreateResponse(new Start2FaResponse(
                   new Start2FaResult(_authenticationService.StartTwoFactorAuthentication(
                        parameters,
                        realm,
                        true,
                        false,
                        null,
                        false,
                        false
                        )).AllTwoFaTypes.ToOtpTypes().ToArray(), ErrorEnum.None));
            }
            catch (Exception e)
            {
                Logger.Error(e, "AuthAPI:Start2Fa");
                // The exception is logged in full, then passed to ResponseHelper to build the
                // reply.
                return ResponseHelper.CreateResponse(e);
            }
        }

        public IResponse Authenticate(AuthenticateRequest request)
        {
            Logger.Trace("Calling auth API Authenticate method");
            if (request == null)
            {
                Logger.Info("AuthAPI:Authenticate; Request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }

            try
            {
                var result = Authenticate(StandardRealms.IntegratedRealm, request.username, request.otp);
                // ErrorEnum.None is sent even when Authenticated is false, so a wrong OTP shows
                // only in the flag.
                return ResponseHelper.CreateResponse(new AuthenticateResponse(result.Authenticated, ErrorEnum.None));
            }
            catch (WelvaliaAccountLockedorDisabled)
            {
                // The log names the user and realm, but the caller gets the same answer as for a
                // wrong OTP.
                Logger.Warn("AuthAPI:Authenticate; Account is locked; User: {0}",
                    LogStrings.UserAndRealm(request.username, StandardRealms.IntegratedRealm));
                // A locked or disabled account reads as a plain failed login, with no error code.
                return ResponseHelper.CreateResponse(new AuthenticateResponse(false, ErrorEnum.None));
            }
            catch (Exception e)
            {
                Logger.Error(e, "AuthAPI:Authenticate");
                return ResponseHelper.CreateResponse(e);
            }
        }
    }
}
