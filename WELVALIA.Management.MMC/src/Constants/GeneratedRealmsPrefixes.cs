/*
 * Lowercase string prefixes used for generated realm names.
 */
namespace WELVALIA.Constants
{
    public static class GeneratedRealmsPrefixes
    {
        public const string IdentityProviderConnector = "esaidpconnector";
        public const string AspNetMembershipProvider = "aspnetmembprov";
    }
}
