/*
 * Lists three customizable user fields, numbered 0 to 2.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum CustomizableFieldTypes
    {
        MobileNumber = 0,
        Email = 1,
        DisplayName = 2
    }
}
