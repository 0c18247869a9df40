/*
 * Implements the older user management API on top of IAuthenticationService. Each operation logs
 * the call and answers a null request or empty id with status 400 and a null body. Otherwise it
 * calls the authentication service and wraps the outcome through ResponseHelper.
 * ResponseHelper.CreateResponse(Exception) turns any thrown exception into an ErrorResponse or a
 * null-body 500. Provisioning, deprovisioning and unlocking all work on
 * StandardRealms.IntegratedRealm, while Profile passes a null realm. The two provisioning methods
 * refuse users who already hold the other kind of token unless the request allows transitioning.
 */
using System;
using WELVALIA.Core.Licensing;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using System.Net;
using System.Web;
using WELVALIA.Core.ApiOld.Helpers;
using WELVALIA.Services.Interfaces.ApiOld;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.ApiOld
{
    public class UserManagementService : IUserManagementService
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IStatisticsService _statisticsService;
        
        public UserManagementService(IAuthenticationService authenticationService, IStatisticsService statisticsService)
        {
            _authenticationService = authenticationService;
            _statisticsService = statisticsService;
        }
        
        public IResponse Profile(string id)
        {
            Logger.Trace("User management API Profile called");

            // Both null and empty ids stop here, before any lookup happens.
            if (string.IsNullOrEmpty(id))
            {
                Logger.Info("Unable to fetch user profile; no username supplied");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }
            
            try
            {
                HttpUtility.UrlDecode(id);
                
                Logger.Trace("Fetching profile for user '{0}' in realm '{1}'", LogStrings.UserAndRealm(id, (UserRealm)null),  null);
                
                // Both lookups pass null as the realm, unlike the other operations, which use
                // IntegratedRealm.
                var userProfile = _authenticationService.GetUserProfile(null, id);
                var userAuthTypes = _authenticationService.GetAuthenticationTypes(null, id);

                // The authentication types are first converted to the old enum, which UserHelper
                // then maps to OTP types.
                return UserHelper.CreateUserResponse(userProfile, userAuthTypes.ToOldTwoFactorAuthenticationTypesEnum());
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while fetching user profile for '{0}'", id);
                return ResponseHelper.CreateResponse(ex);
            }
        }

        /// <summary>
        /// Enables soft tokens for the user and returns the provisioning result. Unless
        /// AllowTransitioning is set, a user who already has SMS OTPs is refused with
        /// ConflictingTokenProvisioned.
        /// </summary>
        public IResponse ProvisionMobileApp(ProvisionUserRequest request)
        {
            Logger.Trace("User management API ProvisionMobileApp called");

            if (request == null)
            {
                Logger.Info("Unable to provision user for mobile app OTPs; request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }
            
            try
            {
                Logger.Trace("Provisioning user '{0}' for mobile app OTPs",  LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                
                // Because && short-circuits, the profile is fetched only when transitioning is not
                // allowed. Any exception from that lookup goes to the catch below.
                if (!request.AllowTransitioning && _authenticationService.GetUserProfile(StandardRealms.IntegratedRealm, request.Username).AuthenticationTypes.Sms)
                {
                    // This goes through the generic CreateResponse, which sets status 200, so the
                    // refusal is sent as a 200 with an error body.
                    return ResponseHelper.CreateResponse(new ErrorResponse(ErrorEnum.ConflictingTokenProvisioned));
                }
                
                // Soft tokens are enabled before Provision runs. If Provision then throws, this
                // method does not undo the enable step.
                _authenticationService.EnableSoftTokens(StandardRealms.IntegratedRealm, request.Username);

                // On success the provisioning result is wrapped in ProvisionUserMobileAppResponse
                // and sent with status 200.
                return ResponseHelper.CreateResponse(new ProvisionUserMobileAppResponse(_authenticationService.Provision(StandardRealms.IntegratedRealm, request.Username)));
            }
            catch (Exception ex)
            {
                // request is non-null here, because the null case returned before the try.
                Logger.Error(ex, "Error while provisioning user '{0}' for mobile app OTPs", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                return ResponseHelper.CreateResponse(ex);
            }
        }

        /// <summary>
        /// Enables SMS OTPs for the user. Unless AllowTransitioning is set, a user who already has
        /// soft tokens (OTP or push) is refused with ConflictingTokenProvisioned.
        /// </summary>
        public IResponse ProvisionTextMessage(ProvisionUserRequest request)
        {
            Logger.Trace("User management API ProvisionTextMessage called");

            if (request == null)
            {
                Logger.Info("Unable to provision user for text message OTPs; request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }
            
            try
            {
                Logger.Trace("Provisioning user '{0}' for text message OTPs", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                
                if (!request.AllowTransitioning)
                {
                    // The profile is read only inside this branch, so with AllowTransitioning set,
                    // EnableSmsOtps runs without any prior lookup.
                    var profile = _authenticationService.GetUserProfile(StandardRealms.IntegratedRealm, request.Username);
                    if (profile.AuthenticationTypes.SoftTokens || profile.AuthenticationTypes.SoftTokensPush)
                    {
                        // As in the mobile app path, the refusal is sent with status 200 and an
                        // error body.
                        return ResponseHelper.CreateResponse(new ErrorResponse(ErrorEnum.ConflictingTokenProvisioned));     
                    }
                }
                
                _authenticationService.EnableSmsOtps(StandardRealms.IntegratedRealm, request.Username);

                // Success returns a GenericResponse carrying None, with no provisioning
                // payload.
                return ResponseHelper.CreateResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while provisioning user '{0}' for text message OTPs", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                return ResponseHelper.CreateResponse(ex);
            }
        }

        public IResponse Deprovision(UserRequest request)
        {
            Logger.Trace("User management API Deprovision called");

            if (request == null)
            {
                Logger.Info("Unable to deprovision user; request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }
            
            try
            {
                Logger.Trace("Deprovisioning user '{0}'",  LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                // The result of this lookup and any exception it throws are both discarded, so a
                // failed lookup does not stop the Deprovision call that follows.
                try
                {
                    _authenticationService.GetUserProfile(StandardRealms.IntegratedRealm, request.Username);
                }
                catch
                {
                }

                // Exceptions from Deprovision itself are not swallowed; they reach the outer catch
                // and become an error response.
                _authenticationService.Deprovision(StandardRealms.IntegratedRealm, request.Username);

                return ResponseHelper.CreateResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while deprovisioning user '{0}'", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                return ResponseHelper.CreateResponse(ex);
            }
        }

        public IResponse Unlock(UserRequest request)
        {
            Logger.Trace("User management API Unlock called");

            if (request == null)
            {
                Logger.Info("Unable to unlock 2FA user; request body is null");
                return ResponseHelper.CreateResponse(HttpStatusCode.BadRequest);
            }
            
            try
            {
                Logger.Trace("Unlocking 2FA user '{0}'", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                
                // Any exception from UnlockUser becomes an error body or a null-body 500 through
                // ResponseHelper.
                _authenticationService.UnlockUser(StandardRealms.IntegratedRealm, request.Username);

                return ResponseHelper.CreateResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while unlocking 2FA user '{0}'", LogStrings.UserAndRealm(request.Username, StandardRealms.IntegratedRealm));
                return ResponseHelper.CreateResponse(ex);
            }
        }
        
        /// <summary>
        /// Always returns true after logging and touches neither service, so a true result shows
        /// only that the service answered.
        /// </summary>
        public bool SanityCheck()
        {
            Logger.Trace("User management API SanityCheck called");
            return true;
        }

        /// <summary>
        /// Also returns true unconditionally; it inspects no credentials or permissions.
        /// </summary>
        public bool SecurityCheck()
        {
            Logger.Trace("User management API SecurityCheck called");
            return true;
        }

        /// <summary>
        /// A single static logger shared by all instances; it is initialized with the class's
        /// static fields before any method runs.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
