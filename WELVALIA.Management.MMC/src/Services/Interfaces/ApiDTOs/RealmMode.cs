/*
 * Lists three realm selection modes; CURRENT_DOMAIN is 0 and so the default.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum RealmMode
    {
        CURRENT_DOMAIN = 0,
        CURRENT_DOMAIN_WITH_TRUSTED = 1,
        SELECTED_REALM = 2
    }
}
