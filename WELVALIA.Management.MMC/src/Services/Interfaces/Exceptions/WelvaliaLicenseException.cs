/*
 * License and subscription exceptions rooted at WelvaliaLicenseException, so a single catch covers
 * every license failure. Most subclasses carry one fixed message, while the disabled and
 * SMS-credit cases pick their message from a status or a flag through a static helper that runs
 * before the base constructor. Every class has the protected marker constructor that
 * WelvaliaFault.GetException needs to rebuild it from a fault, and that constructor keeps the
 * fault's message exactly instead of reapplying the fixed text.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// General license exception.
    /// </summary>
    public class WelvaliaLicenseException : WelvaliaException
    {
        /// <summary>
        /// Public, so it serves general license errors directly as well as subclasses; the message
        /// is logged at Debug by WelvaliaException.
        /// </summary>
        public WelvaliaLicenseException(string message)
            : base(message)
        {
        }

        protected WelvaliaLicenseException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// GetFault reports this class as 'LicenseAlreadyActivated' once the prefix and suffix are
    /// removed.
    /// </summary>
    public class WelvaliaLicenseAlreadyActivatedException : WelvaliaLicenseException
    {
        public WelvaliaLicenseAlreadyActivatedException()
            : base("A subscription has already been activated.")
        {
        }

        protected WelvaliaLicenseAlreadyActivatedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Used when activation failed because of a bad company name, username and/or password.
    /// </summary>
    public class WelvaliaFailedActivationException : WelvaliaLicenseException
    {
        /// <summary>
        /// Fixed text for bad credentials; the message overload below lets callers give more
        /// detail.
        /// </summary>
        public WelvaliaFailedActivationException()
            : base("Unable to activate your subscription. Please check the supplied credentials.")
        {
        }

        public WelvaliaFailedActivationException(string message)
            : base(message)
        {
        }

        protected WelvaliaFailedActivationException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Used when activation failed because of an unknown reason. The Authentication Server log should be checked for further information.
    /// </summary>
    public class WelvaliaUnknownFailedActivationException : WelvaliaLicenseException
    {
        /// <summary>
        /// Probably will never use this constructor. If there is something client wants to find out, it should be added
        /// as a field to this exception and as a tag in the responses.
        /// </summary>
        public WelvaliaUnknownFailedActivationException()
            : base("Unknown error while activating subscription. Please check the Core Authentication logs for further information.")
        {
        }

        /// <summary>
        /// Lets a caller pass the specific cause in place of the generic log hint.
        /// </summary>
        public WelvaliaUnknownFailedActivationException(string message)
            : base(message)
        {
        }

        protected WelvaliaUnknownFailedActivationException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Its fixed text says 'has not been activated', while the disabled class below says 'was not
    /// activated' for the same status.
    /// </summary>
    public class WelvaliaLicenseNotActivatedException : WelvaliaLicenseException
    {
        public WelvaliaLicenseNotActivatedException()
            : base("The subscription for this account has not been activated.")
        {
        }

        protected WelvaliaLicenseNotActivatedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The status only selects the message. It is not stored, so a re-created instance cannot
    /// report which status caused it.
    /// </summary>
    public class WelvaliaLicenseDisabledException : WelvaliaLicenseException
    {
        /// <summary>
        /// Static so it can run inside the constructor initializer before the base call. Any
        /// LicenseStatus value not listed falls through to the combined generic text.
        /// </summary>
        protected static string CreateMessage(LicenseStatus licenseStatus)
        {
            switch (licenseStatus) {
                case LicenseStatus.NotActivated: return "The subscription for this account was not activated.";
                case LicenseStatus.Disabled: return "The subscription for this account has been disabled.";
                case LicenseStatus.Deactivated: return "The subscription for this account has been deactivated.";
                default: return "The subscription for this account was not activated, has expired, has been deactivated or has been disabled.";
            }
        }

        public WelvaliaLicenseDisabledException(LicenseStatus licenseStatus)
            : base(CreateMessage(licenseStatus))
        {
        }

        protected WelvaliaLicenseDisabledException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Fixed message only; there is no overload for extra detail.
    /// </summary>
    public class WelvaliaLicenseLimitedException : WelvaliaLicenseException
    {
        public WelvaliaLicenseLimitedException()
            : base("The subscription for this account has been limited.")
        {
        }

        protected WelvaliaLicenseLimitedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The class name has no Exception suffix, so GetFault strips nothing at the end and reports
    /// 'InsufficientSmsCredits'.
    /// </summary>
    public class WelvaliaInsufficientSmsCredits : WelvaliaLicenseException
    {
        protected static string CreateMessage(bool provisioning)
        {
            // true selects the provisioning-SMS text; false selects the text that asks the user to
            // contact an administrator.
            if (provisioning) {
                return "Unable to send provisioning SMS. Please try again later or contact SOLVEREN support.";
            }
            else {
                return "Unable to send SMS due to insufficient ALRILIX credits. Please contact your administrator.";
            }
        }

        public WelvaliaInsufficientSmsCredits(bool provisioning)
            : base(CreateMessage(provisioning))
        { }

        protected WelvaliaInsufficientSmsCredits(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Thrown when trying to issue license API calls when offline activation is in use.
    /// </summary>
    public class WelvaliaLicenseOfflineException : WelvaliaLicenseException
    {
        /// <summary>
        /// Fixed text telling the user to reactivate online.
        /// </summary>
        public WelvaliaLicenseOfflineException()
            : base("The activation for this account is offline. Reactivate with an online subscription to use online functionality.")
        {
        }

        protected WelvaliaLicenseOfflineException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
