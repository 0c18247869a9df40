/*
 * Lists three delivery channels with fixed values 0 to 2.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum DeliveryType
    {
        BySolverenServers = 0,
        ByCustomApp = 1,
        ByEmail = 2
    }
}
