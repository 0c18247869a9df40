/*
 * Stores a FIDO user identifier and a list of credentials. The constructor copies the identifier
 * array with ToArray and keeps null as null, but it keeps the list by reference. Create starts
 * with an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Core.Users.Security
{
    public class FidoSecurityCredential
    {
        public FidoSecurityCredential(byte[] userId, List<WELVALIA.Services.Interfaces.Fido.FidoCredential> credentials)
        {
            UserId = userId == null ? null : userId.ToArray();
            Credentials = credentials;
        }

        public byte[] UserId { get; set; }
        public List<WELVALIA.Services.Interfaces.Fido.FidoCredential> Credentials { get; set; }

        public static FidoSecurityCredential Create(byte[] userId)
        {
            return new FidoSecurityCredential(userId, new List<WELVALIA.Services.Interfaces.Fido.FidoCredential>());
        }
    }
}
