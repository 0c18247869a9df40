/*
 * All is computed as Provisioning | SendingOTP, that is 1 | 2 = 3.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum MessageType
    {
        Provisioning = 1,
        SendingOTP = 2,
        All = Provisioning | SendingOTP
    }
}
