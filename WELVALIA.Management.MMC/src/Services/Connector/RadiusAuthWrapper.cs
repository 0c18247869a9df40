/*
 * Turns a RADIUS client's settings into the flags of an authentication request, stamps the request
 * with this process's caller and machine names and the component type "radius", and sends it to
 * the authentication service. When the service reports an unknown user or a disabled license, the
 * caller gets an ordinary failure result instead of an exception.
 */
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class RadiusAuthWrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IApiService_Authentication _service;

        public RadiusAuthWrapper(IApiService_Authentication service)
        {
            _service = service;
        }

        /// <summary>
        /// Mutates the caller's ap in place and overwrites any values already set in these fields.
        /// AllowedVpnGroup is the exception: it stays as passed unless RestrictVpnAccess is on.
        /// </summary>
        public AuthResult AuthenticateRadius(RadiusClientSettings radiusClientSettings, RadiusAuthParameters ap)
        {
            Logger.Debug("Beginning RADIUS authentication request for client {0}", radiusClientSettings.ClientName);

            ap.SmsOtpAllowed = radiusClientSettings.AuthSmsIsEnabled;
            ap.RequestSmsOtpAllowed = radiusClientSettings.RequestSmsIsEnabled;
            ap.SoftTokenOtpAllowed = radiusClientSettings.AuthMobileIsEnabled;
            ap.SoftTokenPushAllowed = radiusClientSettings.AuthMobilePushIsEnabled;
            ap.HardTokenOtpAllowed = radiusClientSettings.AuthHardTokenIsEnabled;
            ap.EnforceMobileCompound = radiusClientSettings.AuthMobileCompoundIsEnabled;
            ap.EnforceHardTokenCompound = radiusClientSettings.AuthHardTokenCompoundIsEnabled;
            ap.Non2FactorAllowed = radiusClientSettings.AllowNon2FaUsers;

            if (radiusClientSettings.RestrictVpnAccess)
                ap.AllowedVpnGroup = radiusClientSettings.AllowedVpnGroup;

            ap.SkipFirstFactorValidation = radiusClientSettings.SkipFirstFactorValidation;
            ap.UseRadiusChallenge = radiusClientSettings.UseRadiusChallenge;

            ComponentRegistrationHelper.UserNameAndMachineName nameAndMachine = ComponentRegistrationHelper.GetUserNameAndMachineName();
            ap.RadiusCallerName = nameAndMachine.UserName;
            ap.RadiusMachineName = nameAndMachine.MachineName;

            ap.ComponentType = "radius";

            try
            {
                // Any exception other than the two caught below reaches the caller.
                return _service.AuthenticateRadius(ap);
            }
            catch (WelvaliaUserNotFoundException ex)
            {
                Logger.Debug(ex, "User not found. Sending ACCESS-REJECT.");
                return WELVALIA.Services.Interfaces.DTOs.AuthResult.Failure;
            }
            catch (WelvaliaLicenseDisabledException)
            {
                // A disabled license maps to the same Failure result, without logging.
                return WELVALIA.Services.Interfaces.DTOs.AuthResult.Failure;
            }
        }
    }
}
