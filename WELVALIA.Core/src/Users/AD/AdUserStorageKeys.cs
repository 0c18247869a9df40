/*
 * Names the directory attributes read and written for a user entry. Four keys are static and
 * fixed; the rest belong to each instance, with the mobile number, email and display name
 * attributes supplied through the constructor. All gathers the keys that a user lookup requests.
 */
namespace WELVALIA.Core.Users.AD
{
    public class AdUserStorageKeys
    {
        public static readonly string ObjectGuid = "objectGUID";
        public static readonly string CommonName = "cn";
        public static readonly string Created = "whenCreated";
        public static readonly string Changed = "whenchanged";

        public readonly string SamAccountName = "samAccountName";
        public readonly string SamAccountType = "samAccountType";
        public readonly string ObjectSid = "objectSid";

        public readonly string UserAccountControl = "userAccountControl";
        public readonly string UserAccountControlComputed = "msDS-User-Account-Control-Computed";

        /// <summary>
        /// Field initializers run before the constructor body, so this value is always replaced by
        /// the emailAttribute argument.
        /// </summary>
        public readonly string Email = "mail";
        public readonly string MobileNumber;
        public readonly string CanonicalName = "canonicalName";
        public readonly string DistinguishedName = "distinguishedName";

        public readonly string AuthenticationData = "alrilixAuthenticationData";
        public readonly string LastSuccessfulAuthentication = "alrilixLastSuccessfulAuthentication";
        public readonly string LastFailedAuthentication = "alrilixLastFailedAuthentication";
        public readonly string Displayname;


        public readonly string[] All;


        public AdUserStorageKeys(string mobileNumberAttribute, string emailAttribute, string displaynameAttribute)
        {
            MobileNumber = mobileNumberAttribute;
            Email = emailAttribute;
            Displayname = displaynameAttribute;
            // Built after the three assignments above, so it carries the configured names, and a
            // null argument becomes a null entry. CommonName and Changed are not included.
            All = new string[]
            {
                SamAccountName, SamAccountType, ObjectSid, ObjectGuid,
                Created,
                UserAccountControl, UserAccountControlComputed,
                Email, MobileNumber, AuthenticationData,
                LastSuccessfulAuthentication, LastFailedAuthentication,
                CanonicalName, DistinguishedName,
                Displayname,
            };
        }
    }
}
