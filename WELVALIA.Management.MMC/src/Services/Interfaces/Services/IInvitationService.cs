/*
 * Plain interface, with no WCF attributes, for invitations and core-server access; a verified
 * invitation code plus machine name yields AuthenticationServerAccess.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    public interface IInvitationService {
        InvitationValidResponse InvitationValid(string invitation);
        AuthenticationServerAccess VerifyInvitation(string code, string machineName);
        AuthenticationServerAccess CreateCredentialsForCoreComputer();
        /// <summary>
        /// maxUsages is unsigned, so a negative usage cap cannot be passed.
        /// </summary>
        Invitation CreateInvitation(string name, DateTime expires, uint maxUsages);
        List<Invitation> GetInvitations();
        void CancelInvitation(string name);
        CoreServerInfo GetCoreServerInfo();
        CoreServerInfo SetExternalAccessSettings(string url, string thumbprint, bool noIncludeInternal);
        
    }
}
