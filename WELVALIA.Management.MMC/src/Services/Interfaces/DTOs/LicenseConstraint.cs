/*
 * Lists three constraint kinds; LicenseConstraint2 repeats these values and adds a fourth.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum LicenseConstraint
    {
        ExpiryDate = 0,
        Users = 1,
        SmsCredits = 2
    }
}
