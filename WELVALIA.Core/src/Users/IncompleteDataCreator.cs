/*
 * Works out, for one user, which enabled credential types are already set up and which still need
 * data before self-enrollment. CreateIncompleteDataDescription checks SMS, mobile app, hard tokens
 * and FIDO in that order. A configured type sets HasSomeCompleteType, while an unconfigured one
 * gets its own missing-data object on the result. The private helpers answer each check from the
 * user state, and the SMS and email checks also consult the message sender's OTP delivery options.
 */
using WELVALIA.Core.Fido;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.Users
{
    class IncompleteDataCreator
    {
        IStorageProvider storageProvider;
        IMessageSender messageSender;
        WELVALIAUserState user;
        FidoProxy fidoProxy;

        internal IncompleteDataCreator(IStorageProvider storageProvider, IMessageSender messageSender, WELVALIAUserState user, FidoProxy fidoProxy)
        {
            this.storageProvider = storageProvider;
            this.messageSender = messageSender;
            this.user = user;
            this.fidoProxy = fidoProxy;
        }

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Several types can be complete while others are reported missing in the same result. If
        /// no enabled type is configured, HasSomeCompleteType stays false. origin matters only to
        /// the FIDO check. forceFidoWithoutAdditionalInfo reports FIDO as missing whenever the
        /// proxy says it is available, even if credentials exist.
        /// </summary>
        public SelfEnrollment_IncompleteData CreateIncompleteDataDescription(string origin, bool forceFidoWithoutAdditionalInfo)
        {
            var data = new SelfEnrollment_IncompleteData();

            Logger.Trace("Creating incomplete data description for user: {0}", LogStrings.UserAndRealm(user.AD.Username, user.Realm));

            if (user.EnabledCredentials.SmsOtps)
            {
                Logger.Trace("SMS enabled");

                var hasPhoneNumber = SmsOTPConfigured();
                var hasEMail = EmailOTPConfigured();

                // Each check is true when the data is present or when OTP delivery does not need
                // it. For example, with no phone and delivery that uses the phone, hasPhoneNumber
                // is false and SMS is not complete.
                if (hasPhoneNumber && hasEMail)
                {
                    data.HasSomeCompleteType = true;
                }
                else if (user.EnabledCredentials.SomeOfMobileApp && AppConfigured())
                {
                    Logger.Trace("App is configured - logging in with app would disable SMS; configuring SMS would require to log in with something first, but logging in with app would disable SMS");

                }
                else
                {
                    // Each flag is true for an item that is still missing. For example, a phone is
                    // needed but absent while the email is present, giving PhoneNumber = true and
                    // Email = false.
                    data.Sms = new SelfEnrollment_IncompleteData_Sms()
                    {
                        PhoneNumber = !hasPhoneNumber,
                        Email = !hasEMail
                    };
                }
            }

            if (user.EnabledCredentials.SomeOfMobileApp)
            {
                Logger.Trace("Mobile app enabled");

                if (AppConfigured())
                {
                    data.HasSomeCompleteType = true;
                }
                else
                {
                    Logger.Trace("Mobile app not configured (sending missing)");

                    if (user.EnabledCredentials.SmsOtps)
                    {
                        Logger.Trace("SMS is enabled - successful self-enrollment for mobile app will disable SMS");
                    }

                    // Both flags are false, so the entry reports the app itself as missing rather
                    // than any contact data.
                    data.SoftTokens = new SelfEnrollment_IncompleteData_SoftTokens()
                    {
                        PhoneNumber = false,
                        Email = false
                    };
                }
            }

            if (user.EnabledCredentials.HardTokens)
            {
                Logger.Trace("Hard tokens enabled");

                if (HardTokensConfigured())
                {
                    data.HasSomeCompleteType = true;
                }
                else
                {
                    Logger.Trace("Hard tokens not configured (assignment missing)");
                }
            }

            if (user.EnabledCredentials.FIDO)
            {
                Logger.Trace("FIDO enabled");

                // With no origin and no force flag, FIDO is only logged and adds no entry to the
                // result.
                if (forceFidoWithoutAdditionalInfo || origin != null)
                {

                    // When forced, the credential lookup is skipped, so FIDOConfiguredForOrigin is
                    // never called with a null origin.
                    if (!forceFidoWithoutAdditionalInfo && FIDOConfiguredForOrigin(origin))
                    {
                        data.HasSomeCompleteType = true;
                    }
                    else
                    {
                        Logger.Trace("FIDO not configured");

                        // A missing FIDO entry is added only if the proxy reports FIDO available.
                        // Otherwise the type is left out entirely.
                        if (fidoProxy.IsFidoAvailable())
                        {
                            data.FIDO = new SelfEnrollment_IncompleteData_FIDO();
                        }
                        else
                        {
                            Logger.Trace("FIDO not available");
                        }
                    }
                }
                else
                {
                    Logger.Trace("FIDO origin not provided");
                }
            }

            return data;
        }

        /// <summary>
        /// Returns false only when the phone is absent and OTP delivery uses the phone. A missing
        /// phone that delivery does not need still counts as configured.
        /// </summary>
        bool SmsOTPConfigured()
        {
            if (!user.HasPhoneNumber())
            {
                Logger.Trace("User does not have phone number defined");

                if (messageSender.DeliveryOptionsUsePhoneNumber(MessageType.SendingOTP))
                {
                    Logger.Trace("Phone number really needed");
                    return false;
                }
            }

            Logger.Trace("SMS OTP configured");

            return true;
        }

        /// <summary>
        /// Mirrors SmsOTPConfigured for email: returns false only when the email is absent and OTP
        /// delivery uses email.
        /// </summary>
        bool EmailOTPConfigured()
        {
            if (!user.HasEmail())
            {
                Logger.Trace("User does not have email defined");

                if (messageSender.DeliveryOptionsUseEmail(MessageType.SendingOTP))
                {
                    Logger.Trace("Email really needed");
                    return false;
                }
            }

            Logger.Trace("Email OTP configured");

            return true;
        }

        bool AppConfigured()
        {
            var configured = user.AppSent();

            Logger.Trace("App configured: {0}", configured);

            return configured;
        }

        bool HardTokensConfigured()
        {
            var configured = user.HardTokenAssigned();

            Logger.Trace("Hard tokens configured: {0}", configured);

            return configured;
        }

        bool FIDOConfigured()
        {
            var configured = user.HasFIDOCredentials();

            Logger.Trace("FIDO configured: {0}", configured);

            return configured;
        }

        /// <summary>
        /// Checks credentials registered for this origin, not FIDO credentials in general.
        /// </summary>
        bool FIDOConfiguredForOrigin(string origin)
        {
            var configured = user.HasFIDOCredentialsForOrigin(origin);

            Logger.Trace("FIDO configured for origin {0}: {1}", origin, configured);

            return configured;
        }

    }
}
