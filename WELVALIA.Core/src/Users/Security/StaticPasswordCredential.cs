/*
 * Holds a password together with a flag saying whether it has been validated. Both stay mutable,
 * and the flag defaults to false.
 */
namespace WELVALIA.Core.Users.Security
{
    public class StaticPasswordCredential
    {
        public StaticPasswordCredential(string password, bool hasValidated = false)
        {
            Password = password;
            HasValidated = hasValidated;
        }

        public string Password { get; set; }
        public bool HasValidated { get; set; }
    }
}
