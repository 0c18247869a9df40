/*
 * Exposes hard-token management through IHardTokenManagementService by passing each call as a
 * lambda to WithAllTheHelpICanGet from the AutoRetryableService base, which supplies the inner
 * Service. Listing, deletion, assignment, revocation, resynchronization and PSKC import are
 * forwarded with their arguments unchanged, while GetHardToken throws InvalidOperationException.
 * The class keeps no state beyond what the base holds.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class HardTokenManagementServiceWithRetry : AutoRetryableService<IHardTokenManagementService>, IHardTokenManagementService
    {
        public HardTokenManagementServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public HardToken GetHardToken(string hardTokenSerialNumber)
        {
            // Throws on every call and never reaches Service, so a single lookup by serial number
            // is not possible through this class.
            throw new InvalidOperationException();
        }

        public IList<HardToken> GetHardTokens()
        {
            return WithAllTheHelpICanGet(() => Service.GetHardTokens());
        }

        public IList<HardToken> GetAvailableHardTokens()
        {
            return WithAllTheHelpICanGet(() => Service.GetAvailableHardTokens());
        }

        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            WithAllTheHelpICanGet(() => Service.DeleteHardToken(hardTokenSerialNumber));
        }

        public void AssignHardToken(string hardTokenSerialNumber, string username)
        {
            WithAllTheHelpICanGet(() => Service.AssignHardToken(hardTokenSerialNumber, username));
        }

        public void RevokeHardTokenFromUser(string username)
        {
            WithAllTheHelpICanGet(() => Service.RevokeHardTokenFromUser(username));
        }

        public void RevokeHardToken(string hardTokenSerialNumber, string assignedUserGuid)
        {
            // Revoking by serial number also needs the assigned user's GUID, while
            // RevokeHardTokenFromUser above takes only a username; both pass their arguments
            // through as given.
            WithAllTheHelpICanGet(() => Service.RevokeHardToken(hardTokenSerialNumber, assignedUserGuid));
        }

        public ResynchronizeResult ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
        {
            return WithAllTheHelpICanGet(() => Service.ResynchronizeHardToken(hardTokenSerialNumber, firstOtp, secondOtp));
        }

        public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents)
        {
            return WithAllTheHelpICanGet(() => Service.ImportHardTokensFromPskc(pskcContents));
        }
    }
}
