/*
 * Lists seven license states; NotActivated is 0, so an unset status reads as not activated.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum LicenseStatus
    {
        NotActivated = 0,
        Ok = 1,
        Warning = 2,
        ViolationFullFunctionality = 3,
        ViolationLimitedFunctionality = 4,
        Disabled = 5,
        Deactivated = 6
    }
}
