/*
 * Exposes a user account's identity, status and contact fields. Only the phone number, display
 * name and distinguished name have setters.
 */
namespace WELVALIA.Core.Users.AD
{
    public interface IADUserAccount
    {
        string Username { get; }
        string Guid { get; }
        bool AccountEnabled { get; }
        bool AccountLocked { get; }
        string Email { get; }
        string PhoneNumber { get; set; }
        string Displayname { get; set; }
        string DistinguishedName { get; set; }
    }
}
