/*
 * Lists two realm naming modes; AUTOMATIC is 0 and therefore the default.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum RealmNameMode
    {
        AUTOMATIC = 0,
        AD = 1
    }
}
