/*
 * Records which credential kinds are switched on, as five flags. Any is true when at least one
 * flag is set, and None is its negation. SomeOfMobileApp covers only soft tokens and push. Copy
 * and FromAuthenticationTypes pass the flags in the constructor's order, which puts hard tokens
 * before push.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.Users.Security
{
    public class EnabledCredentials
    {
        public EnabledCredentials(bool smsOtps, bool softTokens, bool hardTokens, bool softTokensPush, bool fido)
        {
            this.SmsOtps = smsOtps;
            this.SoftTokens = softTokens;
            this.HardTokens = hardTokens;
            this.SoftTokensPush = softTokensPush;
            this.FIDO = fido;
        }

        /// <summary>
        /// Example: all five flags are false, so Any is false and None is true.
        /// </summary>
        public static EnabledCredentials CreateNone()
        {
            return new EnabledCredentials(false, false, false, false, false);
        }

        public bool Any
        {
            get
            {
                return SmsOtps || SoftTokens || HardTokens || SoftTokensPush || FIDO;
            }
        }

        public bool None
        {
            get
            {
                return !Any;
            }
        }

        public bool SmsOtps { get; set; }
        public bool SoftTokens { get; set; }
        public bool SoftTokensPush { get; set; }
        public bool HardTokens { get; set; }
        public bool FIDO { get; set; }


        public bool SomeOfMobileApp
        {
            get
            {
                return this.SoftTokens || this.SoftTokensPush;
            }
        }

        /// <summary>
        /// Returns a new instance, so changing the copy's flags leaves this one unchanged.
        /// </summary>
        public EnabledCredentials Copy()
        {
            return new EnabledCredentials(SmsOtps, SoftTokens, HardTokens, SoftTokensPush, FIDO);
        }

        public static EnabledCredentials FromAuthenticationTypes(AuthenticationTypes authenticationTypes)
        {
            // The DTO's Sms flag becomes SmsOtps, and the other four flags keep their names.
            return new EnabledCredentials(authenticationTypes.Sms, authenticationTypes.SoftTokens, authenticationTypes.HardTokens, authenticationTypes.SoftTokensPush, authenticationTypes.FIDO);
        }
    }
}
