/*
 * User-facing exception with a fixed message stating that an OTP is required but 2FA is not
 * enabled.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class Welvalia2FaNotEnabledException : WelvaliaUserException
    {
        public Welvalia2FaNotEnabledException() : base("An OTP is required to login, and 2FA has not been enabled for this user.")
        {
        }
    }
}
