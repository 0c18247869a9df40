/*
 * Lists transport kinds, each with a lowercase text form such as "usb" or "internal"; Usb is 0 and
 * the default.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.Fido
{
    public enum FidoAuthenticatorTransport
    {
        [StringValue("usb")]
        Usb = 0,
        [StringValue("nfc")]
        Nfc = 1,
        [StringValue("ble")]
        Ble = 2,
        [StringValue("internal")]
        Internal = 3
    }
}
