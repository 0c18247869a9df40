/*
 * Groups one user's credentials of six kinds, each held as an Option. The first constructor wraps
 * plain credential objects with Option.Create, and the second stores options that are already
 * wrapped as given. CreateNone builds an instance with no credential of any kind.
 */
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Users.Security
{
    public class Credentials
    {
        /// <summary>
        /// The push credential arrives as phoneCredential and is stored in Push.
        /// </summary>
        public Credentials(SmsSecurityCredential smsCredential, SoftTokenSecurityCredentialBase softTokenCredential, HardTokenSecurityCredential hardTokenCredential, MrkSecurityCredential mrkCredential, PushSecurityCredential phoneCredential, FidoSecurityCredential fidoCredential)
        {
            SmsOtp = Option.Create(smsCredential);
            SoftToken = Option.Create(softTokenCredential);
            HardToken = Option.Create(hardTokenCredential);
            Mrk = Option.Create(mrkCredential);
            Push = Option.Create(phoneCredential);
            FIDO = Option.Create(fidoCredential);
        }

        public Credentials(Option<SmsSecurityCredential> smsCredential, Option<SoftTokenSecurityCredentialBase> softTokenCredential, Option<HardTokenSecurityCredential> hardTokenCredential, Option<MrkSecurityCredential> mrkCredential, Option<PushSecurityCredential> pushCredential, Option<FidoSecurityCredential> fidoCredential)
        {
            SmsOtp = smsCredential;
            SoftToken = softTokenCredential;
            HardToken = hardTokenCredential;
            Mrk = mrkCredential;
            Push = pushCredential;
            FIDO = fidoCredential;
        }

        public static Credentials CreateNone()
        {
            // Each null is cast to its parameter type because a bare null fits both six-argument
            // constructors, and the call would fail to compile as ambiguous. The casts select the
            // constructor that wraps values with Option.Create.
            return new Credentials((SmsSecurityCredential)null, (SoftTokenSecurityCredentialBase)null, (HardTokenSecurityCredential)null, (MrkSecurityCredential)null, (PushSecurityCredential)null, (FidoSecurityCredential)null);
        }

        public Option<PushSecurityCredential> Push { get; set; }
        public Option<MrkSecurityCredential> Mrk { get; set; }
        public Option<SoftTokenSecurityCredentialBase> SoftToken { get; set; }
        public Option<SmsSecurityCredential> SmsOtp { get; set; }
        public Option<HardTokenSecurityCredential> HardToken { get; set; }
        public Option<FidoSecurityCredential> FIDO { get; set; }
    }
}
