/*
 * Each value is a single bit, so combinations stay distinct: Authentication | Synchronization is
 * 5.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum InvitationPermissions
    {
        Authentication = 1 << 0,
        Management = 1 << 1,
        Synchronization = 1 << 2
    }
}
