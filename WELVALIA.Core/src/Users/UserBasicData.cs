/*
 * Holds a user's name, phone, email, display name and distinguished name as plain strings.
 */
namespace WELVALIA.Core.Users
{
    public class UserBasicData
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Displayname { get; set; }
        public string DistinguishedName { get; set; }
    }
}
