/*
 * Pairs an authentication outcome with the FIDO descriptor and signature counter that were used.
 * The constructor builds both from a flag and a counter.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public class AuthResultWithFidoCounter
    {
        public AuthResultWithFidoCounter(bool authenticated, UsedFido fidoCounter)
        {
            AuthResult = new AuthResult { Authenticated = authenticated };
            FidoCounter = fidoCounter;
        }

        public AuthResult AuthResult { get; set; }
        public UsedFido FidoCounter { get; set; }
    }
}
