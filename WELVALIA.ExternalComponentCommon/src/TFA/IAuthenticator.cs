/*
 * Declares the contract between a component's login screen and whatever performs the two-factor
 * steps; the behaviour lives entirely in the implementations. Every method except CheckPhoneNumber
 * takes a componentType string. GetComponentSettings has the same signature as the one in
 * ComponentSettingsGetter_PerConfiguration, so an implementation can pass that call straight to
 * such a getter.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    /// <summary>
    /// The two-factor steps a component's login screen asks for, done through the core or
    /// locally by the implementation.
    /// </summary>
    public interface IAuthenticator
    {
        ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams);

        StartTwoFactorResult StartTwoFactorAuthentication(UserAndRealm user, string ip, bool sendSms, bool sendPush, string componentType, bool confirmingEnrollment);

        AuthResult Authenticate(UserAndRealm user, string credential, string componentType, bool generateSelfEnrollmentKey);

        PushChallengeResult CheckPushChallenge(UserAndRealm user, string pushChallengeId, string componentType, bool generateSelfEnrollmentKey);

        AuthResult MakeAssertion(UserAndRealm user, string clientResponse, string componentType, bool generateSelfEnrollmentKey);

        string MakeCredentialOptions(UserAndRealm user, string displayName, string componentType);

        SelfEnrollment_Result SelfEnroll(UserAndRealm user, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string componentType);

        PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName);
    }
}
