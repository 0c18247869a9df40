/*
 * Plain interface, with no WCF attributes, for managing hard tokens identified by serial number,
 * including assigning them to realm users and importing them from PSKC contents with a password.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    public interface IHardTokenManagementService {
        HardToken GetHardToken(string hardTokenSerialNumber);
        IList<HardToken> GetHardTokens();
        IList<HardToken> GetAvailableHardTokens();
        void DeleteHardToken(string hardTokenSerialNumber);
        void DeleteHardTokens(List<string> hardTokenSerialNumbers);
        void AssignHardToken(string hardTokenSerialNumber, UserRealm realm, string username);
        /// <summary>
        /// Identifies the token through its realm user, while RevokeHardToken identifies it by
        /// serial number.
        /// </summary>
        void RevokeHardTokenFromUser(UserRealm realm, string username);
        void RevokeHardToken(string hardTokenSerialNumber);
        /// <summary>
        /// Takes two one-time passwords as strings.
        /// </summary>
        void ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp);
        HardTokenImportResult ImportHardTokensFromPskc(string pskcContents, string pskcPassword);
        
    }
}
