/*
 * Holds English description texts for API parameters and data members as constants, grouped by
 * topic: users and realms, components, LDAP synchronization, subscription state, API credentials,
 * RADIUS, identity provider, invitations, offline cache, authentication types, self-enrollment,
 * push, QR codes, FIDO and mail. Because they are const strings, each can be used directly as an
 * attribute argument, which a static readonly field could not. Several texts repeat other texts
 * word for word instead of referring to them, so editing one leaves its copies unchanged.
 */
namespace WELVALIA.Services.Interfaces
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly, and has only constants, so
    /// nothing ever needs an instance of it.
    /// </summary>
    class DocumentationStrings
    {
        /// <summary>
        /// The same sentence appears again inside username_with_realm, username_with_realmList and,
        /// in part, userRealm_Category.
        /// </summary>
        internal const string realm = "User's realm. In AD mode, send null to authentication methods to use the default domain.";

        internal const string username = "For domain users, use samAccountName.";
        /// <summary>
        /// Combines the username and realm texts by copying their words; changing either of those
        /// constants needs the same change here and in the list variant below.
        /// </summary>
        internal const string username_with_realm = "username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.";
        internal const string username_with_realmList = "List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.";
        internal const string displayName = "Human readable name for the user account.";
        internal const string otp = "One time password entered to the OTP field by the user.";
        internal const string pushChallengeId = "Obtained from result of StartTwoFactorAuthentication.";

        internal const string componentType = "Type of the authentication component. For custom components, use \"custom\".";
        /// <summary>
        /// The componentType text plus one more sentence; the shared part has to be kept in step by
        /// hand.
        /// </summary>
        internal const string componentType_forAuth = "Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to evaluate MRK.";
        /// <summary>
        /// Describes a renaming side effect, so a caller sending a different machine name changes
        /// the stored component name and any invited computer name.
        /// </summary>
        internal const string machineName = "Name of the computer where the component runs. Will be visible in the component list. Sending different name causes the component to be renamed. If the component was registered using an invitation, renames its invited computer, too.";

        /// <summary>
        /// This list of well-known categories is repeated inside userRealm_Category.
        /// </summary>
        internal const string realmCategories = "Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".";
        internal const string realmAutomaticCreation = "Note that a realm can still be automatically created during user authentication.";

        internal const string ip = "User's IP address (if can be obtained). Used for whitelisting.";

        /// <summary>
        /// The LDAP synchronization texts describe the server address, directory type, query
        /// configuration, login and interval of one synchronization setup.
        /// </summary>
        internal const string sync_server = "Server address in the form LDAP://server:ip.";
        /// <summary>
        /// The codes 0 to 3 listed here are plain text; if the values they describe change, this
        /// text does not follow.
        /// </summary>
        internal const string sync_ldapType = "Influences default user name attribute and authentication type. Possible values: 0 - Windows, 1 - Samba, 2 - Mac, 3 - custom.";
        /// <summary>
        /// The text documents a semicolon- or newline-separated list of parameter=value pairs, with
        /// objFilter as the one required parameter.
        /// </summary>
        internal const string sync_config = "Configuration string for querying the data on LDAP server. Configuration contains a list of the configuration parameters delimited by the ';' or new line separator. A configuration parameter is defined using the syntax \"parameter=value\". Minimal required configuration parameter is \"objFilter\" which is used as a filter for selecting the user objects on the LDAP.";
        internal const string sync_user = "Login to the LDAP server - user name.";
        /// <summary>
        /// Zero is the only value given a special meaning: it turns automatic synchronization off.
        /// </summary>
        internal const string sync_interval = "Automatic synchronization interval. 0 means automatic synchronization is disabled.";

        internal const string licenseState = "Gets state of subscription.";
        /// <summary>
        /// Documents a force flag; without it the returned subscription state may be out of date.
        /// </summary>
        internal const string licenseStateForceUpdate = "Recalculate and re-download data. Otherwise, it can return outdated information.";

        internal const string apiCredentials_name = "Display name of API credentials.";
        /// <summary>
        /// Singular and list variants describe the same uniqueness rule, once for one name and once
        /// for many.
        /// </summary>
        internal const string apiCredentials_userName = "API credentials - user name (is unique).";
        internal const string apiCredentials_userNameList = "API credentials - List of user names (are unique).";
        /// <summary>
        /// Each of these two texts covers one permission flag, one for the authentication API path
        /// and one for the management API path.
        /// </summary>
        internal const string apiCredentials_auth = "If these credentials can be used to call the authentication API (/auth).";
        internal const string apiCredentials_manage = "If these credentials can be used to call the management API (/manage).";

        internal const string radiusServerComponentKey = "Component key of the RADIUS server component.";

        internal const string radiusClientId = "Unique RADIUS client ID.";
        internal const string radius_allowNon2Fa = "Allow logging in for users without 2FA.";
        internal const string radius_challenge = "Use two step authentication. First step will validate first factor. Second step will validate second factor.";
        /// <summary>
        /// Several RADIUS texts state that a given setting moves first-factor validation onto the
        /// component; the skip, SMS and both compound texts all carry that rule.
        /// </summary>
        internal const string radius_skipFirstFactor = "Set this to true if the component validates first factor (so, ALRILIX does not have to validate it).";
        internal const string radius_allowedVpnGroup = "If specified, only users from this Active Directory group will be allowed.";
        internal const string radius_requestSms = "Allow the user to enter \"sms\" as a password to obtain SMS. If true, the component has to validate the first factor.";
        internal const string radius_mobileCompound = "Instead of mobile OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.";
        internal const string radius_hardTokenCompound = "Instead of hard token OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.";

        internal const string identityProviderServerComponentKey = "Component key of the Identity Provider server component.";

        internal const string identityProviderConfigurationId = "Unique Identity Provider configuration ID.";

        internal const string user_phoneNumber = "User's phone number. Is used to send provisioning and OTP messages.";
        internal const string user_email = "User's email. Can be used to send provisioning and OTP messages.";

        internal const string user_displayname = "User's display name. Displayed in user list, can be edited.";

        internal const string invitation_displayName = "Invitation display name.";
        internal const string invitation_displayName_list = "List of invitations display names.";
        internal const string invitation_code = "Invitation code.";
        internal const string invitation_expirationTime = "Expiration time.";
        /// <summary>
        /// Says that one invitation may register several components, up to the stated number of
        /// uses.
        /// </summary>
        internal const string invitation_maxUsages = "How many times the invitation can be used. The same invitation can be used for multiple components.";

        internal const string offline_lastUsedOtps = "Information about authentications made without contacting Authentication server.";
        /// <summary>
        /// Suggests a unique per-user identifier as the salt for hashing offline OTPs.
        /// </summary>
        internal const string offline_offlineOtpsHashSalt = "Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).";
        internal const string offline_offlineCacheKey = "Returned from StartTwoFactorAuthentication.";

        internal const string offlineAuth_result = "Result of current authentication.";
        internal const string offlineAuth_otps = "Data to store in offline cache.";
        internal const string offlineAuth_mrk = "Pre-generated master recovery key to be stored in offline cache.";
        internal const string offlineAuth_fido = "FIDO data for offline cache.";

        /// <summary>
        /// One text per authentication type: SMS, mobile OTP, mobile push, hard token and FIDO.
        /// </summary>
        internal const string authType_sms = "Authentication type: SMS.";
        internal const string authType_soft = "Authentication type: mobile application OTP.";
        internal const string authType_softPush = "Authentication type: mobile application push.";
        internal const string authType_hard = "Authentication type: hard token.";
        internal const string authType_fido = "Authentication type: FIDO.";

        internal const string twoFactorAuthEnabled = "If 2FA (at least one authentication type) is enabled for the user.";

        /// <summary>
        /// Three delimiters are allowed, and the text gives one subnet example and one range
        /// example.
        /// </summary>
        internal const string ipList = "Can be delimited by newline, ; or ,. Can be IPv4 or IPv6. Subnets (10.2.1.0/24) and ranges (10.1.1.20-10.1.1.90) can be used.";

        /// <summary>
        /// Two realm types are named, and leaving the value unspecified is treated the same as
        /// auth.
        /// </summary>
        internal const string userRealm_Type = "Specify \"system\" for ALRILIX internal realms (e.g. web console users). Otherwise specify \"auth\" or leave unspecified.";
        internal const string userRealm_Id = "E.g. GUID of domain or computer.";
        /// <summary>
        /// A verified realm may be auto-registered when it is missing.
        /// </summary>
        internal const string userRealm_IsVerified = "If true, the realm will be allowed to be auto-registered if it does not exist.";
        internal const string userRealm_Name = "Display name.";
        internal const string userRealm_Category = "Category (if the realm corresponds e.g. to domain or computer). Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".";
        internal const string userRealm_FullName = "Realm display name together with suffix (number resolving name conflicts).";
        internal const string userRealm_OrganizationalUnits = "Organizational Units from AD realm";

        /// <summary>
        /// The self-enrollment texts describe which data must be filled in, whether phone and email
        /// are required, and where OTPs and provisioning messages go.
        /// </summary>
        internal const string containsDescriptionOfData = "Contains description of data which have to be filled in.";
        internal const string ifPhoneNumberHasToBeFilledIn = "If phone number has to be filled in for the self-enrollment.";
        internal const string ifEmailHasToBeFilledIn = "If email has to be filled in for the self-enrollment.";
        internal const string containsDetailsAboutTheSelfEnrollmentCompletion = "Contains details about the self-enrollment completion.";
        internal const string containsValuesFilledInByTheUserOrDevice = "Contains values filled in by the user or device.";
        internal const string phoneNumberWhereOtpsWillBeSent = "Phone number where SMS OTPs will be sent.";
        internal const string phoneNumberForApplicationProvisioning = "Phone number for application provisioning.";
        internal const string phoneNumberWhereOtpsWillBeSentAndForApplicationProvisioning = "Phone number where SMS OTPs will be sent and for application provisioning.";
        internal const string emailWhereOtpsWillBeSent = "Email where OTPs will be sent.";
        internal const string emailForApplicationProvisioning = "Email for application provisioning.";
        internal const string emailWhereOtpsWillBeSentAndForApplicationProvisioning = "Email where OTPs will be sent and for application provisioning.";
        internal const string provisioningUrl = "Provisioning URL.";
        /// <summary>
        /// A selfEnrollmentKey returned from authentication has to be passed on to SelfEnroll.
        /// </summary>
        internal const string ifSelfEnrollmentKeyShouldBeGenerated = "If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.";

        /// <summary>
        /// Under SetCoreSettings, a partly filled member would be saved whole, so the text asks
        /// callers to start from GetCoreSettings values.
        /// </summary>
        internal const string allMembersHaveToBeSpecified = "If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings to get current values.";

        internal const string offlineFido = "Data required to update FIDO key after using it in offline mode.";

        internal const string selfEnrollmentKey = "Key to provide to SelfEnroll.";

        internal const string checkPushChallengeShort = "Checks if the user approved push notification.";
        /// <summary>
        /// Describes a polling flow: StartTwoFactorAuthentication first, then repeated checks about
        /// once a second.
        /// </summary>
        internal const string checkPushChallengeLong = "Call StartTwoFactorAuthentication before to prepare the user for 2FA. Call this repeatedly (e.g. every second).";
        /// <summary>
        /// Lists only the values 0, 1 and 3, each with the action the caller should take.
        /// </summary>
        internal const string pushValues = "0 - nothing has changed yet (ask again e.g. in one second), 1 - user approved push, 3 - aborted (do not ask again).";

        internal const string qrImageFormat = "Image format to be used (Png / Bmp) to save QR code";
        internal const string qrOneBitPixel = "If true, one bit of color per pixel will be used (B/W)";
        internal const string qrSize = "QR code size in pixels";
        /// <summary>
        /// The same list of 1 for HOTP and 2 for TOTP appears again in softTokenType.
        /// </summary>
        internal const string tokenTypePossibleValues = "Possible values: 1 - HOTP, 2 - TOTP.";
        internal const string softTokenType = "Type mobile application token for new users. Possible values: 1 - HOTP, 2 - TOTP.";

        internal const string obtainsFidoOptions = "Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.";
        internal const string fidoRegistrationResponse = "Registration response from the FIDO authenticator.";
        internal const string fido_clientResponse = "Authentication response from the FIDO authenticator.";

        internal const string mail_smtp_address = "SMTP server address.";
        internal const string mail_smtp_port = "SMTP server port.";
        internal const string mail_smtp_login = "Login to SMTP server.";
        internal const string mail_smtp_password = "Password for specified login.";
        internal const string mail_sender = "Sender address.";
        /// <summary>
        /// Lists SSL/TLS modes 0 to 4; the string ends with a trailing space.
        /// </summary>
        internal const string mail_ssl = "SSL/TLS mode of the SMTP server. 0 - none, 1 - auto, 2 - SSL on connect, 3 - start TLS, 4 - start TLS when available ";
    }
}
