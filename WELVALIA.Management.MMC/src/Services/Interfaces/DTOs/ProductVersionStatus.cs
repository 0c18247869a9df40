/*
 * Lists version states; Unknown is 0, so an unset value means unknown.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum ProductVersionStatus
    {
        Unknown = 0,
        Ok = 1,
        OutOfDate = 2
    }
}
