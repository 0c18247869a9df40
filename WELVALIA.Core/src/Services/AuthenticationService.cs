/*
 * Runs user authentication and user management against the user storage, the license and the
 * messaging, push and FIDO helpers built in the constructor. Every login check goes through
 * AuthenticateUser, which takes the user lock, loads the user, runs a check lambda against the
 * Authenticator and saves the updated credentials and counters. Every other user change goes
 * through ChangeUser, which takes the same lock and saves only when the change did not throw.
 * RADIUS requests take a longer path that can challenge, send an SMS or block while polling a push
 * signature that the push thread fills in. The state shared between calls is the static push wait
 * time, the static random generator and this instance's RADIUS sessions that pair the two
 * challenge steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using WELVALIA.Constants;
using WELVALIA.Core.AlrilixGroups;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Fido;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Notifications;
using WELVALIA.Core.Push;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.WhitelistFilter;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// The authentication and user service of the core: RADIUS checks, the start of a 2FA login
    /// (SMS, push, FIDO options, self-enrollment data), the OTP / push / FIDO checks with the
    /// lock-out count, provisioning of the mobile application and the user-profile jobs. Every
    /// change of a user happens under the user lock, on a freshly loaded user.
    /// </summary>
    public class AuthenticationService : RetryableService, IAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// How long a RADIUS request waits for the phone to answer a push; set once at start from
        /// the configuration (the push thread stores RADIUS signatures for the same time).
        /// </summary>
        private static int _signatureLifetimeIntervalFromRadius = WELVALIAConstants.PushSignatureLifetimeInterval;

        /// <summary>
        /// A key made by CreateSelfEnrollmentKey expires this long after the login that made it;
        /// after that, SelfEnroll refuses it.
        /// </summary>
        private static readonly TimeSpan SelfEnrollmentKeyValidity = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Cryptographic generator shared by every instance, used only for the bytes of
        /// self-enrollment keys.
        /// </summary>
        private static readonly RandomNumberGenerator Random = new RNGCryptoServiceProvider();

        /// <summary>
        /// Sent with the RADIUS challenge when no push went out; the text below is used when a push
        /// challenge id exists.
        /// </summary>
        private const string RadiusChallengeMessage = "Enter the one-time password";
        private const string RadiusChallengeMessageWithPush = "Enter the one-time password or approve the push notification and leave the password empty";

        private readonly IStorageProvider _storageProvider;
        private readonly ILicensingService _licensingService;
        private readonly LicenseEnforcer _licenseEnforcer;
        private readonly Authenticator _authenticator;
        private readonly IPushProvisioningServiceThread _pushThread;
        private readonly IMessageSender _messageSender;
        private readonly ProvisioningService _provisioningService;
        private readonly IWhitelistFilter _whitelistFilter;
        private readonly IComponentSettingsService _componentSettingsService;
        private readonly IStatisticsService _statisticsService;
        private readonly DomainHelper _domainHelper;
        private readonly FidoProxy _fidoProxy;
        /// <summary>
        /// Pairs the two RADIUS challenge steps by pairing key. It belongs to this instance, so the
        /// second step must reach the same service instance. A session is removed on its first
        /// lookup, so each pairing key works only once.
        /// </summary>
        private readonly RadiusSessions _radiusSessions = new RadiusSessions();

        public AuthenticationService(
            IStorageProvider storageProvider,
            ILicensingService licensingService,
            INotificationManager notificationManager,
            IExternalPasswordAuthenticator externalPasswordAuthenticator,
            IHardTokenAuthenticator hardTokenAuthenticator,
            IMrkAuthenticator mrkAuthenticator,
            IPushAuthenticator pushAuthenticator,
            IPushProvisioningServiceThread pushThread,
            IMessageSender messageSender,
            IProvisioningServiceApi provisioningServiceApi,
            IWhitelistFilter whitelistFilter,
            IComponentSettingsService componentSettingsService,
            IStatisticsService statisticsService,
            DomainHelper domainHelper)
        {
            _storageProvider = storageProvider;
            _licensingService = licensingService;
            _licenseEnforcer = new LicenseEnforcer(licensingService, notificationManager);
            // One Authenticator bundles the four injected authenticators, and every OTP, push and
            // FIDO check below goes through it.
            _authenticator = new Authenticator(externalPasswordAuthenticator, hardTokenAuthenticator, mrkAuthenticator, pushAuthenticator);
            _pushThread = pushThread;
            _messageSender = messageSender;
            _provisioningService = new ProvisioningService(provisioningServiceApi, licensingService, storageProvider, messageSender, notificationManager);
            _whitelistFilter = whitelistFilter;
            _componentSettingsService = componentSettingsService;
            _statisticsService = statisticsService;
            _domainHelper = domainHelper;
            _fidoProxy = new FidoProxy(storageProvider, componentSettingsService);
        }

        public static void SetSignatureLifetimeIntervalFromRadius(int seconds)
        {
            // Static, so the new value applies to every instance from the next WaitForRadiusPush
            // on.
            _signatureLifetimeIntervalFromRadius = seconds;
        }

        public static void SetFidoRelyingParty(string origin, string effectiveDomain)
        {
            FidoProxy.SetFidoRelyingParty(origin, effectiveDomain);
        }

        public static void SetFidoMetadataServiceAccessToken(string metadataServiceAccessToken)
        {
            FidoProxy.SetFidoMetadataServiceAccessToken(metadataServiceAccessToken);
        }

        private StorageContainer Storage
        {
            // Fetched from the provider on every access; methods that use the storage many times
            // take it once into a local.
            get { return _storageProvider.Get(); }
        }

        /// <summary>
        /// What one user with these credentials counts in the subscription.
        /// </summary>
        private static UsageInfo UsageOf(EnabledCredentials credentials)
        {
            // Each field is 0 or 1, so the difference of two UsageOf values gives the change per
            // category: going from SMS only to SMS plus app, ActiveUsers is 1 - 1 = 0 and AppUsers
            // is 1 - 0 = 1.
            return new UsageInfo
            {
                ActiveUsers = credentials.Any ? 1 : 0,
                AppUsers = credentials.SomeOfMobileApp ? 1 : 0,
                SmsUsers = credentials.SmsOtps ? 1 : 0,
                HardTokenUsers = credentials.HardTokens ? 1 : 0,
                FIDOUsers = credentials.FIDO ? 1 : 0
            };
        }

        #region Users

        private WELVALIAUser LoadUser(RealmKey realmKey, string username)
        {
            // Never returns null: a missing user is logged at Debug and thrown as not found.
            var user = Storage.userStorage.GetUser(realmKey, username).GetOrElse(() => null);
            if (user == null)
            {
                Logger.Debug("User {0} not found", LogStrings.UserAndRealm(username, realmKey));
                throw WelvaliaUserNotFoundException.Construct(username);
            }
            return user;
        }

        /// <summary>
        /// Loads the user under its lock, lets change modify it and saves it.
        /// </summary>
        private void ChangeUser(UserRealm realm, string username, Action<WELVALIAUser> change)
        {
            // Defaults are added before the key is extracted, so a realm given without defaults
            // still maps to the stored user.
            realm = RealmUtils.AddRealmDefaults(realm);
            var realmKey = realm.ExtractRealmKey();
            // The lock is held across load, change and save, so no other locked writer can save in
            // between and lose this change.
            using (ObjectsLocking.LockUser(username, realmKey))
            {
                var user = LoadUser(realmKey, username);
                // If change throws, SaveUser is never reached and the stored user stays as it was;
                // the loaded copy is dropped.
                change(user);
                Storage.userStorage.SaveUser(user, false);
            }
        }

        private static ReportEventDataSerializable ReportData(string username, RealmKey realmKey, CoreAuthParameters ap = null)
        {
            var data = new ReportEventDataSerializable().AddUserAndRealm(username, realmKey);
            // Component data is added only when the caller named a component type.
            if (ap != null && ap.ComponentType != null)
            {
                data.AddComponent(ap.ComponentType, ap.ComputerKey, ap.ComputerName);
            }
            return data;
        }

        private static void AuditAuthentication(string username, RealmKey realmKey, CoreAuthParameters ap, bool success, AuditReason reason, string detail = null)
        {
            // The audit entry type follows success; the reason and the optional detail are passed
            // on unchanged.
            AuditLog.AuditEvent(AuditEvent.UserAuthentication, LogStrings.UserAndRealm(username, realmKey),
                success ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit, null, reason, detail, ReportData(username, realmKey, ap));
        }

        /// <summary>
        /// A disabled or locked directory account and a 2FA lock-out both stop the login.
        /// </summary>
        private static void AssertAccountUsable(WELVALIAUserState user, CoreAuthParameters ap)
        {
            // The directory account is checked first, so a user who is both disabled and
            // 2FA-locked is audited as AdAccountLocked; both cases throw the same exception.
            if (!user.AD.AccountEnabled || user.AD.AccountLocked)
            {
                AuditAuthentication(user.AD.Username, user.Realm, ap, false, AuditReason.AdAccountLocked);
                throw new WelvaliaAccountLockedorDisabled();
            }

            if (user.TwoFaLocked)
            {
                AuditAuthentication(user.AD.Username, user.Realm, ap, false, AuditReason.AlrilixAccountLocked);
                throw new WelvaliaAccountLockedorDisabled();
            }
        }

        private UserRealm_WithInfo LoadRealmInfo_OrNull(RealmKey realmKey)
        {
            var realm = Storage.realmStorage.LoadRealm(realmKey, false);
            // Null when the realm isn't stored; callers then fall back to the realm key text or
            // give no realm info.
            return realm == null ? null : realm.ToUserRealm();
        }

        #endregion

        #region Authentication core

        /// <summary>
        /// Runs check on the user (first on the data of a pending self-enrollment, which a
        /// successful login confirms), then keeps the updated credentials and counts the result:
        /// a success resets the failure count, a failure raises it and locks the 2FA logins once
        /// CheckIfAccountShouldBeLockedOut says so.
        /// </summary>
        private AuthResult AuthenticateUser(CoreAuthParameters ap, bool generateSelfEnrollmentKey, Func<WELVALIAUserState, AuthResultWithCredentials> check)
        {
            // The license is checked before the lock is taken, so an unlicensed server never loads
            // or changes a user.
            _licenseEnforcer.AssertLicenseAllowsAuthentication();

            // The defaulted realm is written back into ap, so the lambdas and audit calls below
            // see it too.
            ap.Realm = RealmUtils.AddRealmDefaults(ap.Realm);
            var realmKey = ap.Realm.ExtractRealmKey();

            using (ObjectsLocking.LockUser(ap.Username, realmKey))
            {
                // AssertAccountUsable throws before check runs, so a locked or disabled user adds
                // nothing to the failure count.
                var user = LoadUser(realmKey, ap.Username);
                AssertAccountUsable(user, ap);

                var forAuthentication = new UserForAuthentication { User = user, UserState = user };
                AuthResultWithCredentials result = null;
                // A pending self-enrollment is tried first, and if its data authenticates, this
                // login confirms it. Otherwise check runs again on the user's current state, so a
                // pending enrollment never blocks the existing credentials.
                if (user.UnconfirmedData != null)
                {
                    result = check(user.UnconfirmedData);
                    forAuthentication.ConfirmingSelfEnrollment = result.AuthResult.Authenticated;
                    if (forAuthentication.ConfirmingSelfEnrollment)
                    {
                        forAuthentication.UserState = user.UnconfirmedData;
                    }
                }
                // Also reached after a failed check of the pending data; that result is replaced,
                // and only this second result is counted.
                if (!forAuthentication.ConfirmingSelfEnrollment)
                {
                    result = check(user);
                }

                var authResult = result.AuthResult;
                if (authResult.Authenticated)
                {
                    if (forAuthentication.ConfirmingSelfEnrollment)
                    {
                        Logger.Info("Self-enrollment of user {0} confirmed", LogStrings.UserAndRealm(user.AD.Username, realmKey));
                        // Only the contact and provisioning fields are copied from the pending
                        // data. Its narrowed EnabledCredentials are not copied, so the user keeps
                        // the authentication types enabled before.
                        var confirmed = user.UnconfirmedData;
                        user.PhoneNumber = confirmed.ManualPhoneNumber;
                        user.Email = confirmed.ManualEmail;
                        user.InternalPhoneNumber = confirmed.InternalPhoneNumber;
                        user.ProvisionedWithCompleteId = confirmed.ProvisionedWithCompleteId;
                        user.UnconfirmedData = null;
                        AuditLog.AuditEvent(AuditEvent.ApplySelfEnrollment, LogStrings.UserAndRealm(user.AD.Username, realmKey), EventLogEntryType.SuccessAudit,
                            reportEventData: ReportData(user.AD.Username, realmKey, ap));
                    }
                    // The credentials in the check result replace the user's, whichever state the
                    // check ran on.
                    user.Credentials = result.Credentials;
                    user.RegisterAuthenticationSuccess();
                    AddUsedComponent(user, ap);

                    if (generateSelfEnrollmentKey)
                    {
                        // The key is stored on the user and saved below with everything else;
                        // callers that don't ask for one get a null SelfEnrollmentKey.
                        authResult.SelfEnrollmentKey = CreateSelfEnrollmentKey(user);
                    }

                    // The 2FA type goes into the audit detail only when the check reported one.
                    var detail = result.Audit2FaType.HasValue ? "2FA type: " + result.Audit2FaType.Value.GetStringValue() : null;
                    AuditAuthentication(user.AD.Username, realmKey, ap, true, AuditReason.UserWith2FA, detail);
                }
                else
                {
                    // The failure is recorded before the lock-out check, so the attempt that
                    // reaches the limit is the one that locks.
                    user.RegisterAuthenticationFailure();
                    AuditAuthentication(user.AD.Username, realmKey, ap, false, AuditReason.UserWith2FA);
                    // The lock-out is audited once, when TwoFaLocked changes from false to true.
                    if (user.CheckIfAccountShouldBeLockedOut() && !user.TwoFaLocked)
                    {
                        user.TwoFaLocked = true;
                        Logger.Warn("Too many failed attempts, locking 2FA logins of user {0}", LogStrings.UserAndRealm(user.AD.Username, realmKey));
                        AuditLog.AuditEvent(AuditEvent.UserAccountHasBeenLocked, LogStrings.UserAndRealm(user.AD.Username, realmKey), EventLogEntryType.Warning,
                            reportEventData: ReportData(user.AD.Username, realmKey, ap));
                    }
                }

                // Saved on both paths: a success with the new credentials and counters, a failure
                // with the raised count.
                Storage.userStorage.SaveUser(user, false);
                return authResult;
            }
        }

        private static void AddUsedComponent(WELVALIAUser user, CoreAuthParameters ap)
        {
            // Needs both the component type and the computer key; a request missing either leaves
            // the list unchanged.
            if (ap.ComponentType == null || ap.ComputerKey == null)
            {
                return;
            }
            if (user.UsedComponents == null)
            {
                user.UsedComponents = new List<UsedComponent>();
            }
            // Each pair of type and key is stored once, however often the user logs in through it.
            if (!user.UsedComponents.Any(c => c.ComponentTypeKey == ap.ComponentType && c.ComponentKey == ap.ComputerKey))
            {
                user.UsedComponents.Add(new UsedComponent { ComponentTypeKey = ap.ComponentType, ComponentKey = ap.ComputerKey });
            }
        }

        /// <summary>
        /// The key lets the user enroll further authentication types (SelfEnroll) right after this
        /// login; it is given only while self-enrollment is enabled.
        /// </summary>
        private string CreateSelfEnrollmentKey(WELVALIAUser user)
        {
            // Read on every call, so switching self-enrollment off takes effect at the next login.
            if (!new CoreSettingsAccess(Storage.settingsProvider).GetSelfEnrollmentEnabled())
            {
                Logger.Debug("Self-enrollment is disabled, no self-enrollment key");
                return null;
            }
            // 32 random bytes give a 44-character base64 key: 11 groups of up to 3 bytes at 4
            // characters each, the last one padded.
            var bytes = new byte[32];
            Random.GetBytes(bytes);
            // Replaces any earlier key, so only the key from the latest login works.
            user.SelfEnrollmentKey = new SelfEnrollmentKey
            {
                Key = Convert.ToBase64String(bytes),
                Expires = DateTime.UtcNow.Add(SelfEnrollmentKeyValidity)
            };
            return user.SelfEnrollmentKey.Key;
        }

        public AuthResult AuthenticateOwa(CoreAuthParameters ap, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Authenticating OTP of user {0}", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            // The lambda runs on whichever state AuthenticateUser passes to it: the pending
            // self-enrollment data or the user.
            return AuthenticateUser(ap, generateSelfEnrollmentKey,
                user => _authenticator.Authenticate(user.Credentials, user.EnabledCredentials, ap));
        }

        public AuthResult AuthenticateExact(CoreAuthParameters ap, AuthenticationModeAndCounter soft, AuthenticationModeAndCounter hard, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Authenticating OTP (exact) of user {0}", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            // soft and hard carry the mode and counter for the soft and hard token checks and are
            // passed to AuthenticateExact unchanged.
            return AuthenticateUser(ap, generateSelfEnrollmentKey,
                user => _authenticator.AuthenticateExact(user.Credentials, user.EnabledCredentials, ap, soft, hard));
        }

        public AuthResult AuthenticatePushChallenge(CoreAuthParameters ap, string pushChallengeId, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Authenticating push challenge of user {0}", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            var result = AuthenticateUser(ap, generateSelfEnrollmentKey,
                user => _authenticator.AuthenticatePushChallenge(user.Credentials, user.EnabledCredentials, ap, pushChallengeId));
            // An answered challenge is used up whatever its result.
            _pushThread.PushProvStorage.deleteSignature(pushChallengeId);
            return result;
        }

        public AuthResult MakeAssertion(CoreAuthParameters ap, string clientResponse, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido)
        {
            Logger.Debug("Checking FIDO assertion of user {0}", LogStrings.UserAndRealm(ap.Username, ap.Realm));
            // offlineFido goes to the FIDO check together with the user; the check itself is done
            // through the FIDO proxy.
            return AuthenticateUser(ap, generateSelfEnrollmentKey,
                user => _authenticator.AuthenticateFido(_fidoProxy, user, ap, clientResponse, offlineFido));
        }

        #endregion

        #region Start of 2FA

        /// <summary>
        /// Sends an SMS OTP to the user, keeping it in the user's credentials (the caller saves the
        /// user). While the last OTP is younger than SmsOtpMinAgeSeconds nothing is sent again;
        /// while it still has more than SmsOtpWindowPercentage of its life it is sent again
        /// instead of a new one.
        /// </summary>
        private void SendSmsOtp(WELVALIAUserState user, string messageFormat)
        {
            // Example with a 10-minute life span, a 30-second minimum age and a window of 0.5: an
            // OTP expiring in 9 min 50 s was sent 10 s ago, so nothing happens. One expiring in 7
            // min still has more than 5 min left and is sent again. One expiring in 3 min is
            // replaced by a new OTP.
            var now = DateTime.UtcNow;
            var lifeSpan = TimeSpan.FromMinutes(BindingConfig.SmsOtpLifeSpanMinutes);
            SmsSecurityCredential credential = null;

            if (user.Credentials.SmsOtp.HasValue && user.Credentials.SmsOtp.Value.Expiry > now)
            {
                var existing = user.Credentials.SmsOtp.Value;
                // No send time is stored, so it is derived as the expiry minus the current life
                // span.
                var sentAt = existing.Expiry - lifeSpan;
                if (now - sentAt < TimeSpan.FromSeconds(BindingConfig.SmsOtpMinAgeSeconds))
                {
                    Logger.Debug("SMS OTP for user {0} sent less than {1} s ago, not sending again", LogStrings.UserAndRealm(user.AD.Username, user.Realm), BindingConfig.SmsOtpMinAgeSeconds);
                    // Returning here sends nothing, writes no audit and leaves the stored OTP as
                    // it is.
                    return;
                }
                // Resending the same OTP means an earlier SMS stays valid; once the remaining life
                // falls to the window or below, a new OTP replaces it.
                if (existing.Expiry - now > TimeSpan.FromTicks((long)(lifeSpan.Ticks * BindingConfig.SmsOtpWindowPercentage)))
                {
                    credential = existing;
                }
            }

            if (credential == null)
            {
                credential = SmsSecurityCredential.Create();
            }

            // Contact data is checked before sending, with the same phone number and email that
            // the message uses.
            _messageSender.CheckUserProperties(user.AD.Username, user.PhoneNumber, user.Email, MessageType.SendingOTP);
            _messageSender.SendMessage(user.Realm, user.AD.Username, user.PhoneNumber, string.Format(messageFormat, credential.Password),
                MessageType.SendingOTP, credential.Password, user.Email, user.Displayname, null);
            // Stored only after SendMessage returned, so an OTP whose sending threw is not kept;
            // the caller must save the user for it to persist.
            user.Credentials.SmsOtp = Option.Create(credential);

            AuditLog.AuditEvent(AuditEvent.SendSmsOtp, LogStrings.UserAndRealm(user.AD.Username, user.Realm), EventLogEntryType.SuccessAudit, null, AuditReason.SmsOtpSent,
                reportEventData: ReportData(user.AD.Username, user.Realm));
        }

        private SendPushNotificationResult SendPush(WELVALIAUserState user, string componentType, string ip, bool generateOfflineCacheKey)
        {
            // A realm not found in storage is shown to the phone by its key text instead of its
            // full name.
            var realmInfo = LoadRealmInfo_OrNull(user.Realm);
            var pushUserData = new PushUserData
            {
                username = user.AD.Username,
                realm = realmInfo != null ? realmInfo.FullName : user.Realm.Text,
                componentIdNew = componentType,
                IPaddress = ip
            };
            // Classic component types also get the numeric push component id and its string; other
            // types get their name from the repository, which can be null.
            if (componentType != null && componentType.IsClassicComponentType())
            {
                var pushComponent = DefaultComponentTypesConversions.ToPushComponent(componentType);
                pushUserData.componentId = (int)pushComponent;
                pushUserData.componentStr = pushComponent.GetStringValue();
            }
            else
            {
                pushUserData.componentStr = ComponentTypesRepository.GetNameOrNull(componentType);
            }

            var result = _pushThread.SendPushNotification(user.GetPushNotificationPhoneNumber(), pushUserData, generateOfflineCacheKey, "id_" + user.AD.Guid);
            if (result.sentSuccessfully)
            {
                // The answer is expected soon: poll the push server at the short interval.
                _pushThread.SetGetPhoneMessagesTimeout(false);
            }
            return result;
        }

        private static bool PushUsable(WELVALIAUserState user)
        {
            // All four must hold: push enabled, app sent, push public key present and push
            // credentials stored. The RADIUS paths and StartTwoFactorAuthentication use this to
            // decide whether a push may be sent.
            return user.EnabledCredentials.SoftTokensPush && user.AppSent() && !user.PushPublicKeyMissing() && user.Credentials.Push.HasValue;
        }

        /// <summary>
        /// A user missing from the storage is registered when the component vouches for the realm
        /// (IsVerified).
        /// </summary>
        private WELVALIAUser LoadOrAutoRegisterUser(UserRealm_WithAutoRegParams realm, string username)
        {
            var realmKey = ((UserRealm)realm).ExtractRealmKey();
            var user = Storage.userStorage.GetUser(realmKey, username).GetOrElse(() => null);
            // Only a verified realm auto-registers a user. Here AutoRegisterUser takes the realm
            // lock while the caller holds the user lock.
            if (user == null && realm.IsVerified)
            {
                AutoRegisterUser(realm, username);
                // Read again after registering, because AutoRegisterUser creates the user in
                // storage and returns nothing.
                user = Storage.userStorage.GetUser(realmKey, username).GetOrElse(() => null);
            }
            if (user == null)
            {
                throw WelvaliaUserNotFoundException.Construct(username);
            }
            return user;
        }

        public StartTwoFactorResult StartTwoFactorAuthentication(CoreAuthParameters ap, UserRealm_WithAutoRegParams realm, bool sendSms, bool sendPush, string componentType, bool skipAuthenticationTypeSpecificErrors, bool confirmingEnrollment)
        {
            // Defaults are added before ap.Realm is set, so the checks below and the saved user
            // use the completed realm.
            realm = RealmUtils.AddRealmDefaults(realm);
            var realmKey = ((UserRealm)realm).ExtractRealmKey();
            ap.Realm = realm;
            // An explicit componentType wins over the one in ap; when both are null, the whitelist
            // and FIDO origin lookups are skipped.
            componentType = componentType ?? ap.ComponentType;

            Logger.Debug("Starting 2FA for user {0} (sendSms={1}, sendPush={2}, component={3})", LogStrings.UserAndRealm(ap.Username, realmKey), sendSms, sendPush, componentType);
            // Counted before the whitelist check, so whitelisted starts are counted too.
            _statisticsService.IncrementStatistics2Fa();

            var result = new StartTwoFactorResult();

            // A whitelisted IP returns before the user is locked or loaded, so the user need not
            // exist and no license check is made.
            if (!string.IsNullOrEmpty(ap.UserIP) && componentType != null && _whitelistFilter.IsInWhitelist(ap.UserIP, componentType))
            {
                Logger.Debug("IP {0} is whitelisted for {1}", ap.UserIP, componentType);
                AuditAuthentication(ap.Username, realmKey, ap, true, AuditReason.Whitelisted);
                result.Whitelisted = true;
                return result;
            }

            // Everything up to the save runs under the user lock, because sending an SMS changes
            // the stored credentials.
            using (ObjectsLocking.LockUser(ap.Username, realmKey))
            {
                var user = LoadOrAutoRegisterUser(realm, ap.Username);
                AssertAccountUsable(user, ap);

                WELVALIAUserState state = user;
                // The pending data is used only when the caller confirms an enrollment and one is
                // pending; otherwise the current user is used even when confirmingEnrollment is
                // set.
                if (confirmingEnrollment && user.UnconfirmedData != null)
                {
                    state = user.UnconfirmedData;
                    result.ConfirmingSelfEnrollment = true;
                }

                result.TwoFactorAuthEnabled = state.WELVALIAEnabled;
                // A user without 2FA needs nothing from the subscription: the web console admin
                // signs in this way to activate it.
                if (state.WELVALIAEnabled)
                    _licenseEnforcer.AssertLicenseAllowsAuthentication();
                // all holds the types the state offers. successful starts as a copy of it and
                // loses the types that can't be used now, and waiting marks mobile types that will
                // work once the app is sent or set up. For example, a push user whose app wasn't
                // sent yet has SoftTokensPush in all and waiting, but not in successful.
                var all = state.Construct2FATypes();
                var successful = all.Clone();
                var waiting = new AuthenticationTypes();

                if (all.SoftTokens && !state.AppSent())
                {
                    successful.SoftTokens = false;
                    waiting.SoftTokens = true;
                }

                if (all.SoftTokensPush && !PushUsable(state))
                {
                    successful.SoftTokensPush = false;
                    waiting.SoftTokensPush = true;
                }

                // Hard tokens drop out when none is assigned or when they are off globally, and
                // they are not marked as waiting.
                if (all.HardTokens && (!state.HardTokenAssigned() || !new CoreSettingsAccess(Storage.settingsProvider).GetHardTokensEnabled()))
                {
                    successful.HardTokens = false;
                }

                // When a FIDO origin is configured for the component, only credentials for that
                // origin count below; without one, any stored FIDO credential counts.
                string fidoOrigin = componentType != null ? _componentSettingsService.GetFidoOrigin_OrNull(componentType, ap.ComputerKey) : null;
                if (all.FIDO)
                {
                    if (_fidoProxy.IsFidoAvailable() && (fidoOrigin == null ? state.HasFIDOCredentials() : state.HasFIDOCredentialsForOrigin(fidoOrigin)))
                    {
                        try
                        {
                            result.AssertionOptions = _fidoProxy.AssertionOptions(state, componentType, ap.ComputerKey);
                        }
                        catch (Exception e)
                        {
                            // An error of one type is rethrown unless
                            // skipAuthenticationTypeSpecificErrors is set; then that type only
                            // drops out of successful and the others go on. The SMS and push
                            // blocks below follow the same rule.
                            if (!skipAuthenticationTypeSpecificErrors) throw;
                            Logger.Warn(e, "Unable to create FIDO assertion options for user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                            successful.FIDO = false;
                        }
                    }
                    else
                    {
                        successful.FIDO = false;
                    }
                }

                // An SMS is sent only on request; when none is requested, SMS stays in successful
                // and nothing is sent.
                if (successful.Sms && sendSms)
                {
                    try
                    {
                        SendSmsOtp(state, WELVALIAConstants.OurFormattedFriendlyDefaultLoginMessage);
                    }
                    catch (Exception e)
                    {
                        if (!skipAuthenticationTypeSpecificErrors) throw;
                        Logger.Warn(e, "Unable to send SMS OTP to user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                        successful.Sms = false;
                    }
                }

                if (successful.SoftTokensPush)
                {
                    // Cleared first and set again only when a push really went out, so
                    // SoftTokensPush in the result means this call sent a push.
                    successful.SoftTokensPush = false;
                    if (sendPush)
                    {
                        try
                        {
                            var componentTypeInfo = ComponentTypesRepository.Get().SingleOrDefault(t => t.Key == componentType);
                            // An offline cache key is asked for only for component types with
                            // local login settings; unknown types get none.
                            var push = SendPush(state, componentType, ap.UserIP, componentTypeInfo != null && componentTypeInfo.HasLocalLoginSettings);
                            if (push.sentSuccessfully)
                            {
                                successful.SoftTokensPush = true;
                                result.PushChallengeId = push.challengeId;
                                result.PushIdenticon = push.identicon;
                                result.OfflineCacheKey = push.offlineCacheKey;
                            }
                        }
                        catch (Exception e)
                        {
                            if (!skipAuthenticationTypeSpecificErrors) throw;
                            Logger.Warn(e, "Unable to send push notification to user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                        }
                    }
                }

                // Incomplete-type data is built only outside an enrollment confirmation and only
                // while self-enrollment is on.
                if (!result.ConfirmingSelfEnrollment && new CoreSettingsAccess(Storage.settingsProvider).GetSelfEnrollmentEnabled())
                {
                    result.IncompleteAuthenticationTypes = new IncompleteDataCreator(_storageProvider, _messageSender, state, _fidoProxy).CreateIncompleteDataDescription(fidoOrigin, false);
                }

                result.AllTwoFaTypes = all;
                result.SuccessfulTwoFaTypes = successful;
                result.WaitingTwoFaTypes = waiting;

                // The whole user is saved, UnconfirmedData included, so an SMS OTP stored in the
                // pending state is kept as well.
                Storage.userStorage.SaveUser(user, false);
                return result;
            }
        }

        #endregion

        #region RADIUS

        public AuthResult AuthenticateRadius(RadiusAuthParameters ap)
        {
            // Checked before anything else, even before the user is looked up.
            _licenseEnforcer.AssertLicenseAllowsAuthentication();

            ap.Realm = RealmUtils.AddRealmDefaults(ap.Realm);
            var realmKey = ((UserRealm)ap.Realm).ExtractRealmKey();

            // The caller's name, machine and old MRK component are turned into a component type,
            // computer key and name; the converted type replaces ap.ComponentType only when one
            // was found.
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, ap.RadiusCallerName, ap.RadiusMachineName, ap.MrkComponentOld, null, null, ap.ComponentType);
            ap.ComponentType = caller.ComponentType ?? ap.ComponentType;
            ap.ComputerKey = caller.ComputerKey;
            ap.ComputerName = caller.ComputerName;
            // coreAp is built after the caller data was filled in, so every audit below carries
            // the component.
            var coreAp = ap.ToCoreAuthParameters();

            Logger.Debug("RADIUS authentication of user {0} ({1})", LogStrings.UserAndRealm(ap.Username, realmKey), ap.ProtocolType);

            var user = Storage.userStorage.GetUser(realmKey, ap.Username).GetOrElse(() => null);
            // An unknown user throws, unlike the refusals below, which return AuthResult.Failure
            // to the RADIUS client.
            if (user == null)
            {
                Logger.Info("RADIUS user {0} not found", LogStrings.UserAndRealm(ap.Username, realmKey));
                AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.UserNotFound);
                throw WelvaliaUserNotFoundException.Construct(ap.Username);
            }

            // Same order as AssertAccountUsable, but returning Failure instead of throwing.
            if (!user.AD.AccountEnabled || user.AD.AccountLocked)
            {
                AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.AdAccountLocked);
                return AuthResult.Failure;
            }

            if (user.TwoFaLocked)
            {
                AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.AlrilixAccountLocked);
                return AuthResult.Failure;
            }

            // Group membership is checked only when an allowed VPN group is configured.
            if (!string.IsNullOrEmpty(ap.AllowedVpnGroup) && !Storage.groups.IsInGroup(ap.Realm, ap.Username, ap.AllowedVpnGroup))
            {
                AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.RadiusGroupRequirementNotMet);
                return AuthResult.Failure;
            }

            // The second step of a RADIUS challenge: the first factor was checked by the first one.
            if (ap.UseRadiusChallenge && !string.IsNullOrEmpty(ap.CurrentRadiusChallengeRequestsPairingKey))
            {
                // The session is removed on lookup, so a wrong OTP in the second step needs a new
                // first step.
                var session = _radiusSessions.SessionExists_AndRemove(ap.Username, realmKey, ap.CurrentRadiusChallengeRequestsPairingKey);
                if (session == null)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.InvalidRadiusPairingKey);
                    return AuthResult.Failure;
                }

                // An empty plain-text password in the second step means the user chose the push
                // sent in the first step.
                if (ap.ProtocolType == AuthProtocolType.Plaintext && string.IsNullOrEmpty(ap.Password) && session.PushChallengeId != null)
                {
                    return WaitForRadiusPush(coreAp, user, session.PushChallengeId);
                }
                // Compound types are not removed here, since the first step already handled the
                // first factor; no SMS follows a failure on this path.
                return AuthenticateOwa(OtpParameters(ap, false), false);
            }

            // A whitelisted IP needs only the first factor, whether or not the user has 2FA.
            if (!string.IsNullOrEmpty(ap.UserIP) && _whitelistFilter.IsInWhitelist(ap.UserIP, ap.ComponentType))
            {
                return AuthenticateFirstFactorOnly(ap, coreAp, realmKey, AuditReason.AcceptedWithNoPassword);
            }

            // For a user without 2FA, Non2FactorAllowed decides between refusing and a
            // first-factor-only login.
            if (!user.WELVALIAEnabled)
            {
                if (!ap.Non2FactorAllowed)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.AlrilixPassthroughProhibited);
                    return AuthResult.Failure;
                }
                return AuthenticateFirstFactorOnly(ap, coreAp, realmKey, AuditReason.PasswordAuthenticationByAdSkipped);
            }

            // Matched only for plain-text requests, after trimming and ignoring case, so " SMS "
            // also requests an OTP.
            if (ap.ProtocolType == AuthProtocolType.Plaintext && string.Equals((ap.Password ?? "").Trim(), "sms", StringComparison.OrdinalIgnoreCase))
            {
                return RequestSmsOtp(ap, coreAp, realmKey);
            }

            // Challenge-capable clients get the two-step flow; everything below serves single-step
            // clients.
            if (ap.UseRadiusChallenge)
            {
                return RadiusChallengeFirstStep(ap, coreAp, user, realmKey);
            }

            if (ap.EnforceMobileCompound || ap.EnforceHardTokenCompound)
            {
                // Compound checks need the password in plain text; any other protocol fails as
                // BadCompoundConfig.
                if (ap.ProtocolType != AuthProtocolType.Plaintext)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.BadCompoundConfig);
                    return AuthResult.Failure;
                }

                // Only types whose compound mode is enforced stay allowed, and push is off. For
                // example, with EnforceMobileCompound set and hard tokens not enforced, a hard
                // token OTP is not accepted here.
                var compoundAp = ap.ToCoreAuthParameters();
                compoundAp.SoftTokenOtpAllowed = ap.SoftTokenOtpAllowed && ap.EnforceMobileCompound;
                compoundAp.SmsOtpAllowed = ap.SmsOtpAllowed && ap.EnforceMobileCompound;
                compoundAp.HardTokenOtpAllowed = ap.HardTokenOtpAllowed && ap.EnforceHardTokenCompound;
                compoundAp.SoftTokenPushAllowed = false;
                // Read before the check, so a user who already had a valid SMS OTP gets no new one
                // after a failure.
                var hadSmsOtp = HasValidSmsOtp(user);
                var compoundResult = AuthenticateUser(compoundAp, false,
                    state => _authenticator.Authenticate_Compound(state.Credentials, state.EnabledCredentials, compoundAp, ap.Realm));
                SendSmsAfterFailedRadiusAttempt(compoundResult, ap, realmKey, hadSmsOtp);
                return compoundResult;
            }

            // An empty plain-text password asks to approve a push instead of typing an OTP.
            if (ap.ProtocolType == AuthProtocolType.Plaintext && string.IsNullOrEmpty(ap.Password) && ap.SoftTokenPushAllowed && PushUsable(user))
            {
                return WaitForRadiusPush(coreAp, user, null);
            }

            // Compound-only types are left out here, so an OTP of such a type sent on its own is
            // refused.
            var otpAp = OtpParameters(ap, true);
            var hadSms = HasValidSmsOtp(user);
            var otpResult = AuthenticateOwa(otpAp, false);
            SendSmsAfterFailedRadiusAttempt(otpResult, ap, realmKey, hadSms);
            return otpResult;
        }

        /// <summary>
        /// Parameters for an OTP check of a RADIUS request; types which must come in a compound
        /// password are left out when withoutCompoundTypes is set.
        /// </summary>
        private static CoreAuthParameters OtpParameters(RadiusAuthParameters ap, bool withoutCompoundTypes)
        {
            // Push is never allowed in an OTP check. Example with withoutCompoundTypes:
            // SmsOtpAllowed true and EnforceMobileCompound true give SmsOtpAllowed false.
            var otpAp = ap.ToCoreAuthParameters();
            otpAp.SoftTokenPushAllowed = false;
            if (withoutCompoundTypes)
            {
                otpAp.SoftTokenOtpAllowed = ap.SoftTokenOtpAllowed && !ap.EnforceMobileCompound;
                otpAp.SmsOtpAllowed = ap.SmsOtpAllowed && !ap.EnforceMobileCompound;
                otpAp.HardTokenOtpAllowed = ap.HardTokenOtpAllowed && !ap.EnforceHardTokenCompound;
            }
            return otpAp;
        }

        private static bool HasValidSmsOtp(WELVALIAUserState user)
        {
            // The expiry must be strictly in the future, so an OTP expiring exactly now counts as
            // gone.
            return user.Credentials.SmsOtp.HasValue && user.Credentials.SmsOtp.Value.Expiry > DateTime.UtcNow;
        }

        /// <summary>
        /// A RADIUS client without a challenge cannot ask for the SMS first: a failed login of an
        /// SMS user who has no valid SMS OTP sends one for the next attempt.
        /// </summary>
        private void SendSmsAfterFailedRadiusAttempt(AuthResult result, RadiusAuthParameters ap, RealmKey realmKey, bool hadSmsOtp)
        {
            // Nothing is sent after a success, when this client doesn't allow SMS, or when a valid
            // OTP existed before the attempt.
            if (result.Authenticated || !ap.SmsOtpAllowed || hadSmsOtp)
            {
                return;
            }

            using (ObjectsLocking.LockUser(ap.Username, realmKey))
            {
                // Reloaded under the lock because AuthenticateUser has saved the user since the
                // caller's copy was read; a user locked by this very failure gets no SMS.
                var user = LoadUser(realmKey, ap.Username);
                if (!user.EnabledCredentials.SmsOtps || user.TwoFaLocked)
                {
                    return;
                }
                try
                {
                    SendSmsOtp(user, WELVALIAConstants.OurFormattedFriendlyVpnLoginMessage);
                    Storage.userStorage.SaveUser(user, false);
                }
                catch (Exception e)
                {
                    // Only logged, so the failure result still goes back to the client.
                    Logger.Warn(e, "Unable to send SMS OTP to user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                }
            }
        }

        /// <summary>
        /// The user typed "sms" as the password: an SMS OTP is sent for the next login and this
        /// one is refused.
        /// </summary>
        private AuthResult RequestSmsOtp(RadiusAuthParameters ap, CoreAuthParameters coreAp, RealmKey realmKey)
        {
            // Each RADIUS client decides whether "sms" may request an OTP.
            if (!ap.RequestSmsOtpAllowed)
            {
                AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.SmsOtpRequestsNotAllowed);
                return AuthResult.Failure;
            }

            using (ObjectsLocking.LockUser(ap.Username, realmKey))
            {
                var user = LoadUser(realmKey, ap.Username);
                if (!user.EnabledCredentials.SmsOtps)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.SmsOtpRequestDenied);
                    return AuthResult.Failure;
                }

                // SendSmsOtp may resend the still-valid OTP, or send nothing when the last one is
                // too recent.
                SendSmsOtp(user, WELVALIAConstants.OurFormattedFriendlySmsOtpRequestMessage);
                Storage.userStorage.SaveUser(user, false);
            }
            AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.RequestedSmsOtpSent);
            // The login itself is always refused; the user logs in next time with the OTP
            // received.
            return AuthResult.Failure;
        }

        /// <summary>
        /// Whitelisted users and users without 2FA: only the first factor counts (checked by the
        /// directory unless the client checks it itself).
        /// </summary>
        private AuthResult AuthenticateFirstFactorOnly(RadiusAuthParameters ap, CoreAuthParameters coreAp, RealmKey realmKey, AuditReason skippedReason)
        {
            // When the client checks the first factor itself, the login succeeds at once and is
            // audited with the reason the caller gave.
            if (ap.SkipFirstFactorValidation)
            {
                AuditAuthentication(ap.Username, realmKey, coreAp, true, skippedReason);
                return new AuthResult { Authenticated = true };
            }

            var result = _authenticator.AuthenticateNon2FaPassword(ap);
            // Audited with the directory reason whatever the result.
            AuditAuthentication(ap.Username, realmKey, coreAp, result.Authenticated, AuditReason.StaticPasswordAuthenticatedByAd);
            return result;
        }

        /// <summary>
        /// First step of a RADIUS challenge: the first factor is checked, SMS and push are sent and
        /// the client is told to ask for the OTP. The NAS-Identifier (ClientIdentifier) can make
        /// the server wait for a push instead of sending the challenge.
        /// </summary>
        private AuthResult RadiusChallengeFirstStep(RadiusAuthParameters ap, CoreAuthParameters coreAp, WELVALIAUser user, RealmKey realmKey)
        {
            // The first factor is checked here unless the client checks it; a wrong password ends
            // the request before any SMS or push.
            if (!ap.SkipFirstFactorValidation)
            {
                var firstFactor = _authenticator.AuthenticateNon2FaPassword(ap);
                if (!firstFactor.Authenticated)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.StaticPasswordAuthenticatedByAd);
                    return AuthResult.Failure;
                }
            }

            var enabled = user.EnabledCredentials;
            // An OTP type counts only when the client allows it and the user has it enabled.
            var otpPossible = (ap.SoftTokenOtpAllowed && enabled.SoftTokens) || (ap.SmsOtpAllowed && enabled.SmsOtps) || (ap.HardTokenOtpAllowed && enabled.HardTokens);
            var pushPossible = ap.SoftTokenPushAllowed && PushUsable(user);

            // ClientIdentifier selects the mode, and an empty one means challenge_if_possible.
            // challenge_never always waits for a push, challenge_if_needed waits whenever a push
            // is possible, and challenge_if_possible waits only when a push is possible and no OTP
            // type is. Any other value falls through to a plain challenge.
            var mode = string.IsNullOrEmpty(ap.ClientIdentifier) ? "challenge_if_possible" : ap.ClientIdentifier;
            if (mode == "challenge_never" || (mode == "challenge_if_needed" && pushPossible) || (mode == "challenge_if_possible" && pushPossible && !otpPossible))
            {
                // Only challenge_never reaches this point without a usable push, and it is refused
                // as a configuration error.
                if (!pushPossible)
                {
                    AuditAuthentication(ap.Username, realmKey, coreAp, false, AuditReason.InvalidRadiusConfiguration);
                    return AuthResult.Failure;
                }
                var pushResult = WaitForRadiusPush(coreAp, user, null);
                // After a push that wasn't approved, a challenge follows only when the mode allows
                // one and an OTP is possible. pushPossible is then cleared, so no second push is
                // sent.
                if (pushResult.Authenticated || mode == "challenge_never" || !otpPossible)
                {
                    return pushResult;
                }
                pushPossible = false;
            }

            string pushChallengeId = null;
            // Reloaded under the lock because WaitForRadiusPush may have saved the user in the
            // meantime.
            using (ObjectsLocking.LockUser(ap.Username, realmKey))
            {
                var lockedUser = LoadUser(realmKey, ap.Username);
                // SMS and push failures are only logged: the challenge still goes out, and the
                // other channel may still work.
                if (ap.SmsOtpAllowed && lockedUser.EnabledCredentials.SmsOtps)
                {
                    try
                    {
                        SendSmsOtp(lockedUser, WELVALIAConstants.OurFormattedFriendlyDefaultLoginMessage);
                        Storage.userStorage.SaveUser(lockedUser, false);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Unable to send SMS OTP to user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                    }
                }
                if (pushPossible)
                {
                    try
                    {
                        var push = SendPush(lockedUser, ap.ComponentType, ap.UserIP, false);
                        if (push.sentSuccessfully)
                        {
                            pushChallengeId = push.challengeId;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Unable to send push notification to user {0}", LogStrings.UserAndRealm(ap.Username, realmKey));
                    }
                }
            }

            // 32 hex digits with no dashes; the client sends it back with the second step.
            var pairingKey = Guid.NewGuid().ToString("N");
            // With no push sent, the stored challenge id is null, so an empty password in the
            // second step goes to the OTP check.
            _radiusSessions.AddSession(ap.Username, realmKey, pairingKey, new RadiusSessionData { PushChallengeId = pushChallengeId });
            AuditLog.AuditEvent(AuditEvent.UserAuthentication, LogStrings.UserAndRealm(ap.Username, realmKey), EventLogEntryType.Information, null, AuditReason.SecondFactorNeeded,
                reportEventData: ReportData(ap.Username, realmKey, coreAp));
            // The user sees the push hint only when a push actually went out.
            return AuthResult.Challenge(pairingKey, pushChallengeId != null ? RadiusChallengeMessageWithPush : RadiusChallengeMessage);
        }

        /// <summary>
        /// Sends a push (unless one was sent already) and waits for the phone's answer for the
        /// RADIUS signature lifetime.
        /// </summary>
        private AuthResult WaitForRadiusPush(CoreAuthParameters coreAp, WELVALIAUserState user, string pushChallengeId)
        {
            // A push from the first challenge step is reused; otherwise one is sent now, and a
            // failed send ends the wait at once.
            if (pushChallengeId == null)
            {
                var push = SendPush(user, coreAp.ComponentType, coreAp.UserIP, false);
                if (!push.sentSuccessfully)
                {
                    Logger.Warn("Push notification for user {0} not sent", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
                    return AuthResult.Failure;
                }
                pushChallengeId = push.challengeId;
            }

            // After the phone answers, the check allows only push, with the caller's component,
            // computer and IP carried over.
            var pushAp = new CoreAuthParameters(coreAp.Realm, coreAp.Username, null)
            {
                SoftTokenPushAllowed = true,
                UserIP = coreAp.UserIP,
                ComputerKey = coreAp.ComputerKey,
                ComputerName = coreAp.ComputerName,
                ComponentType = coreAp.ComponentType
            };

            // Example: with a lifetime of 60 s, the signature is polled about once a second, up to
            // about 60 times, and this thread is blocked the whole time.
            var deadline = DateTime.UtcNow.AddSeconds(_signatureLifetimeIntervalFromRadius);
            while (DateTime.UtcNow < deadline)
            {
                var signature = _pushThread.PushProvStorage.getSignature(pushChallengeId);
                // A signature gone from storage ends the wait early.
                if (!signature.HasValue)
                {
                    break;
                }
                // A non-empty Sign means the phone answered; AuthenticatePushChallenge checks it
                // and then deletes the signature.
                if (!string.IsNullOrEmpty(signature.Value.Sign))
                {
                    return AuthenticatePushChallenge(pushAp, pushChallengeId, false);
                }
                Thread.Sleep(1000);
            }

            Logger.Info("Push notification {0} for user {1} not answered", pushChallengeId, LogStrings.UserAndRealm(user.AD.Username, user.Realm));
            // An unanswered push is deleted, so an answer arriving later finds no signature.
            _pushThread.PushProvStorage.deleteSignature(pushChallengeId);
            return AuthResult.Failure;
        }

        public string GetSamAccountNameBySid(string domain, string sidString)
        {
            return _domainHelper.GetSamAccountNameBySid(domain, sidString);
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string domain, string smtpAddress)
        {
            return _domainHelper.GetSamAccountNameByPrimarySmtpAddress(domain, smtpAddress);
        }

        #endregion

        #region Self-enrollment and FIDO

        public SelfEnrollment_Result SelfEnroll(UserRealm realm, string username, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string componentType, string computerKey)
        {
            // Checked before the user is locked, since this path adds new authentication data.
            _licenseEnforcer.AssertLicenseAllowsUserManagement();

            var result = new SelfEnrollment_Result();
            ChangeUser(realm, username, user =>
            {
                // The key must be present, equal to the stored one and not expired; any mismatch
                // is a no-access error.
                if (string.IsNullOrEmpty(selfEnrollmentKey) || user.SelfEnrollmentKey == null
                    || user.SelfEnrollmentKey.Key != selfEnrollmentKey || user.SelfEnrollmentKey.Expires < DateTime.UtcNow)
                {
                    Logger.Warn("Invalid self-enrollment key for user {0}", LogStrings.UserAndRealm(username, user.Realm));
                    throw new WelvaliaNoAccessException("Invalid self-enrollment key");
                }
                // Only one enrollment can be pending; the next successful login in
                // AuthenticateUser confirms it.
                if (user.UnconfirmedData != null)
                {
                    throw new WelvaliaSelfEnrollmentInProgressExteption();
                }
                // The key is used once.
                user.SelfEnrollmentKey = null;

                // The pending data is a copy, so the provisioning and FIDO registration below
                // touch only the copy and the current credentials keep working until confirmation.
                // Clearing the key is saved only when this lambda finishes; a later throw skips
                // the save and leaves the stored key in place.
                var unconfirmed = user.Copy();
                // The copy carries no pending data of its own.
                unconfirmed.UnconfirmedData = null;

                if (userInput.Sms != null && user.EnabledCredentials.SmsOtps)
                {
                    // Given values override the copy and null keeps the user's; the app block
                    // below can override the phone and email again.
                    if (userInput.Sms.PhoneNumber != null) unconfirmed.PhoneNumber = userInput.Sms.PhoneNumber;
                    if (userInput.Sms.Email != null) unconfirmed.Email = userInput.Sms.Email;
                    _messageSender.CheckUserProperties(username, unconfirmed.PhoneNumber, unconfirmed.Email, MessageType.SendingOTP);
                    // Only the SMS is offered when this enrollment is confirmed.
                    unconfirmed.EnabledCredentials = new EnabledCredentials(true, false, false, false, false);
                    result.Sms = new SelfEnrollment_Result_Sms { PhoneNumber = unconfirmed.PhoneNumber, Email = unconfirmed.Email };
                }

                if (userInput.SoftTokens != null && user.EnabledCredentials.SomeOfMobileApp)
                {
                    if (userInput.SoftTokens.PhoneNumber != null) unconfirmed.PhoneNumber = userInput.SoftTokens.PhoneNumber;
                    if (userInput.SoftTokens.Email != null) unconfirmed.Email = userInput.SoftTokens.Email;
                    // Provisioned on the copy, so the new app token takes effect only when the
                    // enrollment is confirmed.
                    var url = _provisioningService.ProvisionUnassisted(unconfirmed, unconfirmed.SoftTokenType);
                    // Each block replaces EnabledCredentials, so when several inputs are given,
                    // the last block run (FIDO, then app, then SMS) decides what the confirming
                    // login may use.
                    unconfirmed.EnabledCredentials = new EnabledCredentials(false, user.EnabledCredentials.SoftTokens, false, user.EnabledCredentials.SoftTokensPush, false);
                    result.SoftTokens = new SelfEnrollment_Result_SoftTokens
                    {
                        ProvisioningUrl = new ProvisioningLinkQR { Url = url, QRCode = CreateQrCode(url, qrImageFormat, qrOneBitPixel, qrSize) }
                    };
                }

                if (userInput.FIDO != null && user.EnabledCredentials.FIDO)
                {
                    _fidoProxy.MakeCredential(unconfirmed, userInput.FIDO.AttestationResponse);
                    unconfirmed.EnabledCredentials = new EnabledCredentials(false, false, false, false, true);
                    result.FIDO = new SelfEnrollment_Result_FIDO();
                }

                // Input for types the user doesn't have enabled is ignored; if nothing is left,
                // the request fails and nothing is saved.
                if (result.Sms == null && result.SoftTokens == null && result.FIDO == null)
                {
                    throw new WelvaliaAuthenticationMethodNotEnabled();
                }

                user.UnconfirmedData = unconfirmed;
                AuditLog.AuditEvent(AuditEvent.PrepareSelfEnrollment, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
            return result;
        }

        public string MakeCredentialOptions(UserRealm realm, string username, string displayName, string componentType, string computerKey)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            // Read without the user lock, and the loaded user is not saved.
            var user = LoadUser(realm.ExtractRealmKey(), username);
            return _fidoProxy.MakeCredentialOptions(user, displayName, componentType, computerKey);
        }

        public void MakeCredential(UserRealm realm, string username, string attestationResponse)
        {
            // The attestation is registered on the user under the lock and saved with it.
            ChangeUser(realm, username, user => _fidoProxy.MakeCredential(user, attestationResponse));
        }

        #endregion

        #region User profile

        /// <summary>
        /// Built once per list or statistics run and shared by every profile in it.
        /// </summary>
        private UserProfilesGlobalInfo CreateGlobalInfo()
        {
            var coreSettings = new CoreSettingsAccess(Storage.settingsProvider);
            return new UserProfilesGlobalInfo
            {
                PhoneNumberNeededForProvisioning = _messageSender.DeliveryOptionsUsePhoneNumber(MessageType.Provisioning),
                PhoneNumberNeededForSmsDelivery = _messageSender.DeliveryOptionsUsePhoneNumber(MessageType.SendingOTP),
                EmailNeededForProvisioning = _messageSender.DeliveryOptionsUseEmail(MessageType.Provisioning),
                EmailNeededForSmsDelivery = _messageSender.DeliveryOptionsUseEmail(MessageType.SendingOTP),
                HardTokensEnabled = coreSettings.GetHardTokensEnabled(),
                FIDOAvailable = _fidoProxy.IsFidoAvailable(),
                SelfEnrollmentEnabled = coreSettings.GetSelfEnrollmentEnabled()
            };
        }

        private static List<UserProfileWarning> CreateWarnings(WELVALIAUserState user, UserProfilesGlobalInfo globalInfo)
        {
            var warnings = new List<UserProfileWarning>();
            var enabled = user.EnabledCredentials;

            if (enabled.SmsOtps)
            {
                // Phone and email warnings are raised only when the delivery settings use them.
                if (!user.HasPhoneNumber() && globalInfo.PhoneNumberNeededForSmsDelivery)
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.PHONE_NUMBER_MISSING, UserProfileWarningScope.SMS));
                if (!user.HasEmail() && globalInfo.EmailNeededForSmsDelivery)
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.EMAIL_MISSING, UserProfileWarningScope.SMS));
                // A user with app types whose 2FA types still include SMS gets a transition
                // warning: TRANSITIONING once the app was sent, WILL_TRANSITION before that.
                if (enabled.SomeOfMobileApp && user.Construct2FATypes().Sms)
                    warnings.Add(new UserProfileWarning(user.AppSent() ? UserProfileWarningType.TRANSITIONING : UserProfileWarningType.WILL_TRANSITION, UserProfileWarningScope.SMS));
            }

            // The same checks run for both app scopes, and a scope that isn't enabled is skipped.
            foreach (var scope in new[] { UserProfileWarningScope.SOFT_TOKENS, UserProfileWarningScope.SOFT_TOKENS_PUSH })
            {
                if (scope == UserProfileWarningScope.SOFT_TOKENS ? !enabled.SoftTokens : !enabled.SoftTokensPush)
                    continue;
                // Missing contact data matters only until the app is sent.
                if (!user.HasPhoneNumber() && globalInfo.PhoneNumberNeededForProvisioning && !user.AppSent())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.PHONE_NUMBER_MISSING, scope));
                if (!user.HasEmail() && globalInfo.EmailNeededForProvisioning && !user.AppSent())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.EMAIL_MISSING, scope));
                // At most one progress warning per scope, in this order: app not sent, push key
                // missing (push scope only), app not used yet.
                if (user.WaitingToSendApp())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.WAITING_TO_SEND_APP, scope));
                else if (scope == UserProfileWarningScope.SOFT_TOKENS_PUSH && user.PushPublicKeyMissing())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.WAITING_TO_INITIALIZE, scope));
                else if (user.WaitingToUseApp())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.WAITING_TO_USE_APP, scope));
            }

            if (enabled.HardTokens)
            {
                // Both hard token warnings can appear together.
                if (!globalInfo.HardTokensEnabled)
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.DISABLED_GLOBALLY, UserProfileWarningScope.HARD_TOKENS));
                if (!user.HardTokenAssigned())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.NOT_ASSIGNED, UserProfileWarningScope.HARD_TOKENS));
            }

            if (enabled.FIDO)
            {
                // Missing FIDO credentials are reported only where FIDO is available; otherwise
                // the only warning is NOT_SUPPORTED.
                if (!globalInfo.FIDOAvailable)
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.NOT_SUPPORTED, UserProfileWarningScope.FIDO));
                else if (!user.HasFIDOCredentials())
                    warnings.Add(new UserProfileWarning(UserProfileWarningType.NOT_ASSIGNED, UserProfileWarningScope.FIDO));
            }

            return warnings;
        }

        private UserProfile CreateUserProfile(WELVALIAUserState user, UserRealm_WithInfo realmInfo, bool owned, UserProfilesGlobalInfo globalInfo)
        {
            var enabled = user.EnabledCredentials;
            // The distinct non-null origins of the stored FIDO credentials; a user without FIDO
            // credentials gets an empty list.
            var registeredOrigins = user.Credentials.FIDO.HasValue
                ? user.Credentials.FIDO.Value.Credentials.Where(c => c.Origin != null).Select(c => c.Origin).Distinct().ToList()
                : new List<string>();

            // Positional constructor: the argument order must match UserProfile's parameters
            // exactly, and neighbouring bool or string arguments would swap silently if reordered.
            return new UserProfile(
                user.AD.AccountEnabled,
                user.TwoFaLocked,
                user.AD.AccountLocked,
                user.WELVALIAEnabled,
                Option.ToNullable(user.Audit.LastFailedAuthentication),
                Option.ToNullable(user.Audit.LastSuccessfulAuthentication),
                user.Audit.LifetimeFailures,
                user.Audit.LifetimeSuccesses,
                user.PhoneNumber,
                user.Email,
                user.Displayname,
                enabled.SmsOtps,
                enabled.SoftTokens,
                enabled.HardTokens,
                enabled.FIDO,
                user.Audit.UnsuccessfulAttempts,
                user.AD.Username,
                user.Credentials.HardToken.HasValue ? user.Credentials.HardToken.Value.HardTokenSerialNumber : null,
                user.NumberOfFidoCredentialsStored(),
                enabled.SoftTokensPush,
                realmInfo,
                owned,
                user.WaitingToSendApp(),
                user.AppSent(),
                user.WaitingToUseApp(),
                user.AD.PhoneNumber,
                user.ManualPhoneNumber,
                user.AD.Email,
                user.ManualEmail,
                user.AD.Displayname,
                user.ManualDisplayname,
                CreateWarnings(user, globalInfo),
                user.SoftTokenType,
                globalInfo,
                registeredOrigins,
                user.AD.DistinguishedName,
                user.UsedComponents ?? new List<UsedComponent>());
        }

        public UserProfile GetUserProfile(UserRealm realm, string username)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var realmKey = realm.ExtractRealmKey();
            var user = LoadUser(realmKey, username);
            return CreateUserProfile(user, LoadRealmInfo_OrNull(realmKey), Storage.userStorage.OwnsUsers(realmKey), CreateGlobalInfo());
        }

        public AuthenticationTypes GetAuthenticationTypes(UserRealm realm, string username)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            // Read without the lock, so the types reflect the stored user at this moment.
            return LoadUser(realm.ExtractRealmKey(), username).Construct2FATypes();
        }

        /// <summary>
        /// -1 when the users cannot be counted (the callers check for it).
        /// </summary>
        public int GetUsersCount(UserRealm realm)
        {
            // Any failure, even one while adding defaults, becomes -1 after an error log.
            try
            {
                realm = RealmUtils.AddRealmDefaults(realm);
                return _storageProvider.Get().userStorage.CountUsers(realm.ExtractRealmKey());
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to count users of realm {0}", realm);
                return -1;
            }
        }

        public List<UserProfile> GetUserList(UserRealm realm, string categoryFilter, string structurePath)
        {
            var storage = Storage;
            // Realms are keyed by their key text; users of a realm missing from storage get null
            // realm info.
            var realms = storage.realmStorage.GetRealms(false).ToDictionary(r => r.Key.Text, r => r);
            // A null realm lists every realm, and only then are users of system realms skipped.
            var realmKey = realm == null ? null : RealmUtils.AddRealmDefaults(realm).ExtractRealmKey();
            var globalInfo = CreateGlobalInfo();
            var profiles = new List<UserProfile>();

            storage.userStorage.WithUsers(false, user =>
            {
                Realms.Realm userRealm;
                realms.TryGetValue(user.Realm.Text, out userRealm);
                if (realmKey == null && user.Realm.Type == RealmTypes.System)
                    return;
                // With a category filter, users whose realm is unknown are left out.
                if (categoryFilter != null && (userRealm == null || userRealm.Category != categoryFilter))
                    return;
                profiles.Add(CreateUserProfile(user, userRealm == null ? null : userRealm.ToUserRealm(), storage.userStorage.OwnsUsers(user.Realm), globalInfo));
            }, realmKey, structurePath);

            return profiles;
        }

        public UserStatistics GetUserStatistics(int? listsLimit)
        {
            var storage = Storage;
            var realms = storage.realmStorage.GetRealms(false).ToDictionary(r => r.Key.Text, r => r);
            var globalInfo = CreateGlobalInfo();
            var statistics = new UserStatistics
            {
                SomeSetupIncomplete = new List<UserWithRealm>(),
                SomeWaitingToUseApp = new List<UserWithRealm>(),
                SomeLocked = new List<UserWithRealm>()
            };
            // The counters count every user, while the lists stop growing at listsLimit; null
            // means no limit. With a limit of 0 the lists stay empty but counting goes on.
            Action<List<UserWithRealm>, WELVALIAUser> addToList = (list, user) =>
            {
                if (listsLimit.HasValue && list.Count >= listsLimit.Value)
                    return;
                Realms.Realm userRealm;
                realms.TryGetValue(user.Realm.Text, out userRealm);
                list.Add(new UserWithRealm { Name = user.AD.Username, Realm = userRealm == null ? null : userRealm.ToUserRealm() });
            };

            storage.userStorage.WithUsers(false, user =>
            {
                // Users of system realms are not counted at all.
                if (user.Realm.Type == RealmTypes.System)
                    return;
                statistics.Total++;
                if (user.WELVALIAEnabled)
                    statistics.TwoFAEnabled++;
                if (user.WaitingToUseApp())
                {
                    statistics.WaitingToUseApp++;
                    addToList(statistics.SomeWaitingToUseApp, user);
                }
                // Setup counts as incomplete when any warning exists, by the same rules as the
                // profile warnings; a user can appear in several lists.
                if (CreateWarnings(user, globalInfo).Count > 0)
                {
                    statistics.SetupIncomplete++;
                    addToList(statistics.SomeSetupIncomplete, user);
                }
                if (user.TwoFaLocked)
                {
                    statistics.Locked++;
                    addToList(statistics.SomeLocked, user);
                }
            }, null, null);

            return statistics;
        }

        public void SetUserProfileParams(UserRealm realm, string username, ProfileParams profileParams)
        {
            ChangeUser(realm, username, user =>
            {
                // Null leaves a field as it is; an empty string is stored as given.
                if (profileParams.PhoneNumber != null) user.PhoneNumber = profileParams.PhoneNumber;
                if (profileParams.Email != null) user.Email = profileParams.Email;
                if (profileParams.Displayname != null) user.Displayname = profileParams.Displayname;
                if (profileParams.SoftTokenType.HasValue) user.SoftTokenType = profileParams.SoftTokenType.Value;
                AuditLog.AuditEvent(AuditEvent.SetUserProfileSettings, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
        }

        public void UnlockUser(UserRealm realm, string username)
        {
            ChangeUser(realm, username, user =>
            {
                // Only the 2FA lock and the failure counter are reset; the directory account state
                // is untouched.
                user.TwoFaLocked = false;
                user.ResetUnsuccessfulCounter();
                AuditLog.AuditEvent(AuditEvent.UnlockUser, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
        }

        public void UnlockUsers(List<UsernameWithRealm> users)
        {
            // Each user is unlocked and saved on its own; a failure stops the loop, with the
            // earlier users already unlocked.
            foreach (var user in users)
            {
                UnlockUser(user.Realm, user.Username);
            }
        }

        #endregion

        #region Authentication types and provisioning

        /// <summary>
        /// Turns one authentication type on or off; the subscription is told of the change of the
        /// user's usage, and a refused addition stops the change.
        /// </summary>
        private void SetEnabled(UserRealm realm, string username, Action<EnabledCredentials> set, AuditEvent auditEvent, AlrilixGroup group, bool enable)
        {
            // Only enabling checks the license; disabling skips this check.
            if (enable)
            {
                _licenseEnforcer.AssertLicenseAllowsUserManagement();
            }

            ChangeUser(realm, username, user =>
            {
                // Both sides are copies, so the user's credentials change only when after is
                // assigned below.
                var before = user.EnabledCredentials.Copy();
                var after = before.Copy();
                set(after);

                // Example: enabling push for an SMS-only user gives AppUsers 1 in added and -1 in
                // removed before FixNegative. Setting a type that was already on leaves both
                // differences zero, and nothing is notified.
                var added = UsageOf(after) - UsageOf(before);
                var removed = UsageOf(before) - UsageOf(after);
                added.FixNegative();
                removed.FixNegative();
                // A refused addition throws before anything is assigned, and ChangeUser then skips
                // the save.
                if (added.Any && !_licensingService.NotifyUsersAdded(added, out string failDetail))
                {
                    throw new WelvaliaLicenseException(failDetail ?? "Subscription consume failed.");
                }
                if (removed.Any)
                {
                    _licensingService.NotifyUsersRemoved(removed, out string _);
                }

                user.EnabledCredentials = after;
                // A disabled app type keeps the user in APP_USERS while the other app type stays
                // on; for example, disabling SoftTokens with SoftTokensPush on keeps the
                // membership.
                if (enable)
                    Storage.alrilixGroups.AddUser(user.Realm, user.AD.Username, group);
                else if (group != AlrilixGroup.APP_USERS || !after.SomeOfMobileApp)
                    Storage.alrilixGroups.RemoveUser(user.Realm, user.AD.Username, group);

                // Group changes are made before ChangeUser saves the user.
                AuditLog.AuditEvent(auditEvent, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
        }

        public void EnableSmsOtps(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SmsOtps = true, AuditEvent.EnableSmsOtps, AlrilixGroup.SMS_USERS, true);
        }

        public void DisableSmsOtps(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SmsOtps = false, AuditEvent.DisableSmsOtps, AlrilixGroup.SMS_USERS, false);
        }

        public void EnableSoftTokens(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SoftTokens = true, AuditEvent.EnableSoftTokens, AlrilixGroup.APP_USERS, true);
        }

        public void DisableSoftTokens(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SoftTokens = false, AuditEvent.DisableSoftTokens, AlrilixGroup.APP_USERS, false);
        }

        public void EnableSoftTokensPush(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SoftTokensPush = true, AuditEvent.EnableSoftTokens, AlrilixGroup.APP_USERS, true);
        }

        public void DisableSoftTokensPush(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.SoftTokensPush = false, AuditEvent.DisableSoftTokens, AlrilixGroup.APP_USERS, false);
        }

        public void EnableHardTokens(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.HardTokens = true, AuditEvent.EnableHardTokens, AlrilixGroup.HARD_TOKEN_USERS, true);
        }

        public void DisableHardTokens(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.HardTokens = false, AuditEvent.DisableHardTokens, AlrilixGroup.HARD_TOKEN_USERS, false);
        }

        public void EnableFIDO(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.FIDO = true, AuditEvent.EnableFIDO, AlrilixGroup.FIDO_USERS, true);
        }

        public void DisableFIDO(UserRealm realm, string username)
        {
            SetEnabled(realm, username, e => e.FIDO = false, AuditEvent.DisableFIDO, AlrilixGroup.FIDO_USERS, false);
        }

        /// <summary>
        /// Provisions the mobile application (a new token secret registered at the provisioning
        /// server) and, when sendMessage is set, sends the link the configured way.
        /// </summary>
        private string ProvisionInternal(UserRealm realm, string username, bool sendMessage, Func<string, Bitmap> createQr)
        {
            // The license is checked once, before locking.
            _licenseEnforcer.AssertLicenseAllowsUserManagement();

            string url = null;
            ChangeUser(realm, username, user =>
            {
                // The mobile app must be enabled before it can be provisioned.
                if (!user.EnabledCredentials.SomeOfMobileApp)
                {
                    throw new WelvaliaAuthenticationMethodNotEnabled();
                }
                // Contact data is checked before the provisioning server is asked, so a missing
                // address is caught before any token is provisioned.
                if (sendMessage)
                {
                    _messageSender.CheckUserProperties(username, user.PhoneNumber, user.Email, MessageType.Provisioning);
                }

                // The link is captured for the caller and returned whether or not a message was
                // sent.
                url = _provisioningService.ProvisionUnassisted(user, user.SoftTokenType);

                if (sendMessage)
                {
                    // The QR image is made only when provisioning goes by email; using disposes it
                    // after sending, and null is allowed.
                    using (var qr = _messageSender.ProvisioningByEmail() ? createQr(url) : null)
                    {
                        _messageSender.SendMessage(user.Realm, username, user.PhoneNumber, string.Format(WELVALIAConstants.OurFormattedProvisionSmsMessage, url),
                            MessageType.Provisioning, url, user.Email, user.Displayname, qr);
                    }
                }

                AuditLog.AuditEvent(AuditEvent.ProvisionUser, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
            return url;
        }

        public string Provision(UserRealm realm, string userName)
        {
            // Messages carry a 200-pixel QR drawn with the regular renderer.
            return ProvisionInternal(realm, userName, true, url => CreateQrBitmap(url, null, null));
        }

        public ProvisioningLinkQR ProvisionWithQR(UserRealm realm, string username, string qrImageFormat, bool? qrOneBitPixel, int? qrSize)
        {
            // No message is sent, so the null QR factory is never called.
            var url = ProvisionInternal(realm, username, false, null);
            return new ProvisioningLinkQR { Url = url, QRCode = CreateQrCode(url, qrImageFormat, qrOneBitPixel, qrSize) };
        }

        private static Bitmap CreateQrBitmap(string url, bool? qrOneBitPixel, int? qrSize)
        {
            var size = qrSize ?? 200;
            // A square of qrSize pixels, 200 by default, with a one-module margin; only an
            // explicit true picks the one-bit renderer, while null and false use the regular one.
            var writer = new ZXing.BarcodeWriter<Bitmap>
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions { Width = size, Height = size, Margin = 1 },
                Renderer = qrOneBitPixel == true ? (ZXing.Rendering.IBarcodeRenderer<Bitmap>)new ZXing.Rendering.BitmapRenderer_OneBitPixel() : new ZXing.Rendering.BitmapRenderer()
            };
            return writer.Write(url);
        }

        /// <summary>
        /// The QR code of the link as base64 of a PNG (default) or BMP image.
        /// </summary>
        private static string CreateQrCode(string url, string qrImageFormat, bool? qrOneBitPixel, int? qrSize)
        {
            using (var bitmap = CreateQrBitmap(url, qrOneBitPixel, qrSize))
            using (var stream = new MemoryStream())
            {
                // "bmp" in any case picks BMP; anything else, null included, gives PNG.
                var format = string.Equals(qrImageFormat, "bmp", StringComparison.OrdinalIgnoreCase) ? ImageFormat.Bmp : ImageFormat.Png;
                bitmap.Save(stream, format);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Removes the provisioned mobile application (token secret and push key) from the user.
        /// </summary>
        public void Deprovision(UserRealm realm, string username)
        {
            ChangeUser(realm, username, user =>
            {
                // Credentials are cleared but the enabled types stay, so ProvisionInternal still
                // accepts the user for a new provisioning.
                user.Credentials.SoftToken = new None<SoftTokenSecurityCredentialBase>();
                user.Credentials.Push = new None<PushSecurityCredential>();
                user.InternalPhoneNumber = null;
                user.ProvisionedWithCompleteId = false;
                AuditLog.AuditEvent(AuditEvent.Deprovision, LogStrings.UserAndRealm(username, user.Realm), EventLogEntryType.SuccessAudit,
                    reportEventData: ReportData(username, user.Realm));
            });
        }

        public void Deprovision(List<UsernameWithRealm> users)
        {
            // Sequential; the first failure stops the rest.
            foreach (var user in users)
            {
                Deprovision(user.Realm, user.Username);
            }
        }

        #endregion

        #region Creating and deleting users

        /// <summary>
        /// The user gets the realm's default credentials; when the subscription refuses to count
        /// them, the user is created without any.
        /// </summary>
        public void CreateUser(UserRealm realm, string username, string phone, string email, string displayname, string distinguishedName)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            CreateUserInternal(realm.ExtractRealmKey(), username, phone, email, displayname, distinguishedName, AuditEvent.CreateUser, AuditEvent.CreateUserWithout2FA);
        }

        private void CreateUserInternal(RealmKey realmKey, string username, string phone, string email, string displayname, string distinguishedName, AuditEvent auditEvent, AuditEvent auditEventWithout2Fa)
        {
            var storage = _storageProvider.Get();

            // An existing user is an error here; AutoRegisterUser checks first and returns
            // instead.
            if (storage.userStorage.GetUser(realmKey, username).HasValue)
            {
                throw new WelvaliaUserInvalidOperationException(string.Format("User '{0}' already exists", username));
            }

            // The realm's default types come from the stored default user configuration.
            var defaultCredentials = DefaultUserConfigCreator.Create(realmKey, new CoreSettingsAccess(storage.settingsProvider).GetDefaultUserConfig()).EnabledCredentials;
            EnabledCredentials enabledCredentials = null;
            // The default types are counted against the subscription first; a refusal still
            // creates the user, but with no types and the "without 2FA" audit event.
            if (defaultCredentials.Any && !_licensingService.NotifyUsersAdded(UsageOf(defaultCredentials), out string failDetail))
            {
                Logger.Warn("Creating user {0} without default 2FA: {1}", LogStrings.UserAndRealm(username, realmKey), failDetail);
                enabledCredentials = EnabledCredentials.CreateNone();
                auditEvent = auditEventWithout2Fa;
            }

            // Null is passed when the subscription accepted the defaults; only a refusal passes an
            // explicit empty set.
            storage.userStorage.CreateUser(realmKey, username, phone, email, displayname, distinguishedName, null, null, null, enabledCredentials);
            AuditLog.AuditEvent(auditEvent, LogStrings.UserAndRealm(username, realmKey), EventLogEntryType.SuccessAudit);
        }

        public void DeleteUser(UserRealm realm, string username)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var realmKey = realm.ExtractRealmKey();
            var storage = _storageProvider.Get();

            var user = storage.userStorage.GetUser(realmKey, username);
            if (!user.HasValue)
            {
                throw WelvaliaUserNotFoundException.Construct(username);
            }

            // The user is deleted first, then its usage is given back to the subscription when it
            // had an enabled type.
            storage.userStorage.DeleteUser(realmKey, username);
            if (user.Value.EnabledCredentials.Any)
            {
                _licensingService.NotifyUsersRemoved(UsageOf(user.Value.EnabledCredentials), out string _);
            }
            AuditLog.AuditEvent(AuditEvent.DeleteUser, LogStrings.UserAndRealm(username, realmKey), EventLogEntryType.SuccessAudit);
        }

        public void DeleteUsers(List<UsernameWithRealm> usersWithRealm)
        {
            // Sequential; an unknown user stops the loop, with the earlier users already deleted.
            foreach (var user in usersWithRealm)
            {
                DeleteUser(user.Realm, user.Username);
            }
        }

        /// <summary>
        /// Registers a user the component vouches for: the realm is created when it is missing and
        /// the component verified it, then the user as CreateUser does. An existing user is left as
        /// it is.
        /// </summary>
        public void AutoRegisterUser(UserRealm_WithAutoRegParams realm, string username)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var realmKey = ((UserRealm)realm).ExtractRealmKey();

            // Only the realm check and creation run under the realm lock, so two registrations in
            // a new realm can't both create it.
            using (ObjectsLocking.LockRealm(realmKey))
            {
                if (Storage.realmStorage.LoadRealm(realmKey, false) == null)
                {
                    // A missing realm is created only when the component verified it; otherwise
                    // the user can't be registered.
                    if (!realm.IsVerified)
                    {
                        throw WelvaliaRealmNotFoundException.Construct(realmKey.ToString());
                    }
                    // The save resolves name conflicts with existing realms.
                    var newRealm = RealmManagementService.SaveRealmWithNameConflictsResolution(((UserRealm_WithRegParams)realm).FromUserRealm(), _storageProvider);
                    AuditLog.AuditEvent(AuditEvent.CreateRealm, newRealm.Name, EventLogEntryType.SuccessAudit,
                        reportEventData: new ReportEventDataSerializable().AddRealm(realmKey));
                }
            }

            // An existing user is left untouched, unlike in CreateUser, which throws.
            if (Storage.userStorage.GetUser(realmKey, username).HasValue)
            {
                return;
            }
            CreateUserInternal(realmKey, username, null, null, null, null, AuditEvent.AutoRegisterUser, AuditEvent.AutoRegisterUserWithout2FA);
        }

        #endregion
    }
}
