/*
 * WCF service contract for the core's user authentication and second-factor administration. It
 * resolves a SID to an account name, authenticates OWA and RADIUS logins from CoreAuthParameters,
 * reads a user profile and provisions a user. It also switches SMS, static-password and
 * software-token methods on or off, and unlocks users. Every operation lists WelvaliaFault as a
 * fault contract, so a typed fault from the service reaches the client as
 * FaultException<WelvaliaFault> rather than as a generic fault.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services
{
    /// <summary>
    /// The core's authentication service as this generation's connector calls it over net.tcp.
    /// </summary>
    [ServiceContract]
    public interface IAuthenticationService : IRetryableService
    {
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        string GetSamAccountNameBySid(string sidString);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        AuthResult AuthenticateOwa(CoreAuthParameters ap);

        /// <summary>
        /// Takes the same parameters as AuthenticateOwa but returns only a yes/no decision, with no
        /// AuthResult.
        /// </summary>
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        bool AllowNon2FaOwaUser(CoreAuthParameters ap);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        AuthResult AuthenticateRadius(CoreAuthParameters ap);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        UserProfile GetUserProfile(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        string Provision(string userName);

        /// <summary>
        /// The void operations are not one-way, so the caller blocks until the service finishes and
        /// can still receive a WelvaliaFault.
        /// </summary>
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void SendSmsOtp(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void EnableSmsOtps(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void DisableSmsOtps(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void EnableStaticPassword(string username, string password);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void DisableStaticPassword(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void EnableSoftTokens(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void DisableSoftTokens(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        bool WelvaliaEnabled(string username);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void UnlockUser(string username);
    }
}
