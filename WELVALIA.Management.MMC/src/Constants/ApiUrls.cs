/*
 * Relative API path segments for each service area, without leading slashes.
 */
namespace WELVALIA.Constants
{
    public static class ApiUrls
    {
        public const string Public = "";
        public const string Authentication = "auth/v2";
        public const string Management = "manage/v2";
        public const string FidoConformance = "fido";
        /// <summary>
        /// v1 counterparts; the old management path adds a users segment.
        /// </summary>
        public const string Old_Authentication = "auth/v1";
        public const string Old_Management = "manage/users/v1";
    }
}
