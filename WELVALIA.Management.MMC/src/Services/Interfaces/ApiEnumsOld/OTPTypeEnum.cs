/*
 * Lists OTP kinds as powers of two, 1, 2 and 4, each with a text form; no member is 0.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.ApiEnumsOld
{    
    public enum OtpTypeEnum
    {
        [StringValue("APP")]        
        App = 1,

        [StringValue("SMS")]        
        Sms = 2,

        [StringValue("HARD_TOKEN")] 
        HardToken = 4,
    }
}
