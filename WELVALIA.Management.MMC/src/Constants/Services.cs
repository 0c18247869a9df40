/*
 * Service names; CPProxy's value matches WindowsLocalCPRegConstants.SafeModeServiceKey character
 * for character.
 */
namespace WELVALIA.Constants
{
    public static class Services
    {
        public const string Radius = "ALRILIXRadius";
        public const string Core = "ALRILIXCore";
        public const string NTLMProxy = "ALRILIXNtlmProxy";
        public const string CPProxy = "AlrilixCpProxy";
    }
}
