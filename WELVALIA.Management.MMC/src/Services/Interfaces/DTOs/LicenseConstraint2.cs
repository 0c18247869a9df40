/*
 * Matches LicenseConstraint for values 0 to 2 and adds Feature as 3.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum LicenseConstraint2
    {
        ExpiryDate = 0,
        Users = 1,
        SmsCredits = 2,
        Feature = 3
    }
}
