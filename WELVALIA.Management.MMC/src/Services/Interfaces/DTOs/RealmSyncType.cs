/*
 * Lists sync states in which None (0) is distinct from Disabled (1).
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum RealmSyncType
    {
        None = 0,
        Disabled = 1,
        Enabled = 2
    }
}
