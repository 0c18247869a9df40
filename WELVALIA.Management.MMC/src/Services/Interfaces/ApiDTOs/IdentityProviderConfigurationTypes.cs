/*
 * Plain int constants rather than an enum: 0 means from metadata, 1 manual.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public static class IdentityProviderConfigurationTypes
    {
        public const int FromMetadata = 0;
        public const int Manual = 1;
    }
}
