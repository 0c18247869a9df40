/*
 * Lists phone number check results, from Invalid (0, the default) to Valid (2).
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum PhoneNumberStatus
    {
        Invalid = 0,
        Unrecognized = 1,
        Valid = 2,
    }
}
