/*
 * Holds two public string constants; being const, their values are copied into compiled callers,
 * which must be rebuilt after any change.
 */
namespace WELVALIA.Constants
{
    public class Mmc
    {
        public const string CompoundUiString = "Compound (passwordOTP)";
        public const string SmsOrMobileUiString = "SMS or Mobile App";
    }
}
