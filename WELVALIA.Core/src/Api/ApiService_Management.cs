/*
 * Exposes the management API through one class whose public methods check their arguments and then
 * pass the work to injected services, or to settings-access objects built over the storage
 * provider's settings store. A request arrives, ApiParamsValidator checks its inputs, and a single
 * service call or a short fixed sequence of calls produces the result. The _Multiaction variants
 * cap their list length at multiactionMaxNumber. Some of them check every entry before one batch
 * call; others check and act on one entry at a time, so a failure partway leaves earlier entries
 * already changed. The class keeps no mutable state of its own, and it reaches the settings store
 * through storageProvider.Get() each time it needs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.WebGUI;
using WELVALIA.Core.Services.Security;
using WELVALIA.Utilities.Realms;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using WELVALIA.Constants;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Notifications;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Command;
using WELVALIA.Core.Email;

namespace WELVALIA.Core.Api
{
    /// <summary>
    /// The class runs under the WelvaliaExceptionErrorHandlingBehavior attribute and derives from
    /// RetryableService. In most methods the argument checks come first, so a single-item call that
    /// fails a check throws before any service is reached.
    /// </summary>
    [WelvaliaExceptionErrorHandlingBehavior]
    public class ApiService_Management : Services.RetryableService, IApiService_Management
    {
        /// <summary>
        /// The injected collaborators are readonly and assigned once in the constructor, so every
        /// method works with the same service instances for the object's lifetime.
        /// </summary>
        private readonly ILicensingService licensingService;
        private readonly IHardTokenManagementService hardTokenManagementService;
        private readonly IRealmManagementService realmManagementService;
        private readonly IComponentSettingsService componentSettingsService;
        /// <summary>
        /// The result of storageProvider.Get() is never cached. Each method calls Get() at the
        /// moment of use and reads its settingsProvider, userProperties or servers member then, so
        /// every call sees the provider's current store.
        /// </summary>
        private readonly IStorageProvider storageProvider;
        private readonly IAuthenticationService authenticationService;
        private readonly IMrkManagementService mrkManagmenetService;
        private readonly IStatisticsService statisticsService;
        private readonly IProductVersionService productVersionService;
        private readonly ISystemManagementService systemManagementService;
        private readonly IInvitationService invitationService;
        private readonly IWebGUIService webGuiService;
        /// <summary>
        /// Used by the reporting methods and also handed to CoreSettingsAccess in SetCoreSettings.
        /// GetCoreSettings passes null in that position instead.
        /// </summary>
        private readonly Reporting.IReportEvents reportEvents;
        private readonly Servers.ServersFinder.IServersFinder serversFinder;
        /// <summary>
        /// Receives the license summary from GetLicenseStateDetail2 and supplies the list returned
        /// by GetAllNotificationTypes.
        /// </summary>
        private readonly INotificationManager notifications;
        /// <summary>
        /// Backs ExportData, which starts an export, and GetDataExportState, which reads its state
        /// back.
        /// </summary>
        private readonly Storage.StorageOperations.IStorageOperations storageOperations;
        private readonly IEmailSender emailSender;
        private readonly ICounters counters;

        /// <summary>
        /// Maximum list length accepted by every _Multiaction method and by SetComponentSettings.
        /// Each of them passes the list count and this limit to CheckMaxNumber before touching any
        /// entry.
        /// </summary>
        private const int multiactionMaxNumber = 100;

        /// <summary>
        /// Stores the injected references and does nothing else; no work or checks happen at
        /// construction time.
        /// </summary>
        public ApiService_Management(ILicensingService licensingService, IHardTokenManagementService hardTokenManagementService, IComponentSettingsService componentSettingsService, IStorageProvider storageProvider, IAuthenticationService authenticationService, IMrkManagementService mrkManagmenetService, IStatisticsService statisticsService, IProductVersionService productVersionService, ISystemManagementService systemManagementService, IInvitationService invitationService, IRealmManagementService realmManagementService, IWebGUIService webGuiService, Reporting.IReportEvents reportEvents, INotificationManager notifications, Servers.ServersFinder.IServersFinder serversFinder, Storage.StorageOperations.IStorageOperations storageOperations, IEmailSender emailSender, ICounters counters)
        {
            this.licensingService = licensingService;
            this.hardTokenManagementService = hardTokenManagementService;
            this.componentSettingsService = componentSettingsService;
            this.storageProvider = storageProvider;
            this.authenticationService = authenticationService;
            this.mrkManagmenetService = mrkManagmenetService;
            this.statisticsService = statisticsService;
            this.productVersionService = productVersionService;
            this.systemManagementService = systemManagementService;
            this.invitationService = invitationService;
            this.realmManagementService = realmManagementService;
            this.webGuiService = webGuiService;
            this.reportEvents = reportEvents;
            this.serversFinder = serversFinder;
            this.notifications = notifications;
            this.storageOperations = storageOperations;
            this.emailSender = emailSender;
            this.counters = counters;
        }


        #region Counters

        /// <summary>
        /// Each key in IntegerProperties leads to exactly one counters.Increment call, and the
        /// integer values are never read. A property {"logins": 7} therefore produces the same
        /// single call as {"logins": 1}, and an empty dictionary produces no calls.
        /// </summary>
        public void SendEvent(StatsEventData eventData)
        {
            foreach (var item in eventData.IntegerProperties)
            {
                counters.Increment(item.Key);
            }
        }


        #endregion
        #region Licensing

        /// <summary>
        /// Always throws; username and password are ignored. Activation goes through
        /// Activate_LicenseKey, the two Activate_BusinessAccount phases or Activate_Offline.
        /// </summary>
        public void Activate(string username, string password)
        {
            throw new WelvaliaException("Activation using username and password is not possible anymore. Please use new activation methods (activation key, EBA/EMA account, offline activation file).");
        }

        /// <summary>
        /// Builds the result from two separate licensing queries, state detail and usage info, and
        /// passes forceUpdate to each of them.
        /// </summary>
        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            try
            {
                LicenseState state = new LicenseState(licensingService.GetLicenseStateDetail(forceUpdate), licensingService.GetUsageInfo(forceUpdate));
                return state;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a WelvaliaException carrying only the original
                // message.
                throw new WelvaliaException(ex.Message);
            }
        }

        /// <summary>
        /// Unlike GetLicenseStateDetail, the licensing result is returned unchanged and exceptions
        /// are not rewrapped. Before returning, the state's Summary is passed to
        /// notifications.UpdateLicenseState, so every query through this method also feeds the
        /// notification manager.
        /// </summary>
        public LicenseState2 GetLicenseStateDetail2(bool forceUpdate)
        {
            var state = licensingService.GetLicenseStateDetail(forceUpdate);
            notifications.UpdateLicenseState(state.Summary);
            return state;
        }

        /// <summary>
        /// Only licenseKey is validated here; regAttributes and fresh reach the licensing service
        /// exactly as given.
        /// </summary>
        public WELVALIA.Core.Licensing.Interfaces.ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, bool fresh)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(licenseKey, "licenseKey");
            return licensingService.Activate_LicenseKey(licenseKey, regAttributes, fresh);
        }

        /// <summary>
        /// First of the two business-account calls; Activate_BusinessAccount_PhaseTwo takes the
        /// selected license pool afterwards. Email goes through CheckNotNullAndNotEmpty, while
        /// password gets only CheckNotNull.
        /// </summary>
        public WELVALIA.Core.Licensing.Interfaces.ActivateResponse Activate_BusinessAccount_PhaseOne(string email, string password)
        {

            ApiParamsValidator.CheckNotNullAndNotEmpty(email, "email");
            ApiParamsValidator.CheckNotNull(password, "password");
            return licensingService.Activate_BusinessAccount_PhaseOne(email, password);
        }

        public WELVALIA.Core.Licensing.Interfaces.ActivateResponse Activate_BusinessAccount_PhaseTwo(string selectedLicensePool, bool fresh)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(selectedLicensePool, "selectedLicensePool");
            return licensingService.Activate_BusinessAccount_PhaseTwo(selectedLicensePool, fresh);
        }

        /// <summary>
        /// The file contents get only a null check here; any further checking of the contents is
        /// left to the licensing service.
        /// </summary>
        public WELVALIA.Core.Licensing.Interfaces.ActivateResponse Activate_Offline(string offlineLicFileContents)
        {
            ApiParamsValidator.CheckNotNull(offlineLicFileContents, "offlineLicFileContents");
            return licensingService.Activate_Offline(offlineLicFileContents);
        }

        public WELVALIA.Core.Licensing.Interfaces.DeactivateResponse Deactivate()
        {
            return licensingService.Deactivate();
        }

        public WELVALIA.Core.Licensing.Interfaces.NotifyOnUpgradeResponse NotifyOnUpgrade()
        {
            return licensingService.NotifyOnUpgrade();
        }

        /// <summary>
        /// The text must pass the non-empty check, while email only gets a null check before both
        /// reach the licensing service.
        /// </summary>
        public void SendFeedback(string text, string email)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(text, "text");
            ApiParamsValidator.CheckNotNull(email, "email");
            licensingService.SendFeedback(text, email);
        }

        #endregion

        #region Realm

        /// <summary>
        /// A pass-through: the user-count flag and both filters go to the realm service unchanged.
        /// </summary>
        public IList<RealmInfo> GetRealms(bool withUserCount, string categoryFilter, WELVALIA.Services.Interfaces.DTOs.UserRealm realmFilter)
        {
            return realmManagementService.GetRealms(withUserCount, categoryFilter, realmFilter);
        }


        public IList<RealmCategoryInfo> GetRealmCategories()
        {
            return realmManagementService.GetRealmCategories();
        }

        /// <summary>
        /// A realm that is about to be created is checked with CheckNewRealm, whereas the methods
        /// that act on existing realms use CheckRealm.
        /// </summary>
        public UserRealm_WithInfo CreateRealm(UserRealm_WithRegParams realm)
        {
            ApiParamsValidator.CheckNewRealm(realm, "realm");
            return realmManagementService.CreateRealm(realm);
        }

        public void DeleteRealm(UserRealm realm)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            realmManagementService.DeleteRealm(realm);
        }

        public int DeleteEmptyRealms(string categoryFilter)
        {
            return realmManagementService.DeleteEmptyRealms(categoryFilter);
        }

        /// <summary>
        /// The target realm and the import options are checked; the file contents are forwarded as
        /// given.
        /// </summary>
        public RealmImportUsersResult RealmImportUsers(string fileContents, UserRealm realm, RealmImportOptions options)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckRealmImportOptions(options, "options");
            return realmManagementService.RealmImportUsers(fileContents, realm, options);
        }

        /// <summary>
        /// System realms are refused first, before any name field is examined, by comparing
        /// realm.Type with the literal "system" using the ordinal, case-sensitive string ==.
        /// </summary>
        public void SetRealmSettings(UserRealm realm, RealmSettings settings)
        {
            if (realm.Type == "system")
                throw new Exception("Cannot change settings of system realms");
            // The name mode decides the required fields. AUTOMATIC runs CheckNull on both
            // Name_Fqdn and Name_Netbios. AD requires both to pass the non-empty and length
            // checks. Any other mode value throws before the realm service is called.
            if (settings.NameMode == RealmNameMode.AUTOMATIC)
            {
                ApiParamsValidator.CheckNull(settings.Name_Fqdn, "Name_Fqdn");
                ApiParamsValidator.CheckNull(settings.Name_Netbios, "Name_Netbios");
            }
            else if (settings.NameMode == RealmNameMode.AD)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(settings.Name_Fqdn, "Name_Fqdn");
                ApiParamsValidator.CheckNotTooLong(settings.Name_Fqdn, "Name_Fqdn");
                ApiParamsValidator.CheckNotNullAndNotEmpty(settings.Name_Netbios, "Name_Netbios");
                ApiParamsValidator.CheckNotTooLong(settings.Name_Netbios, "Name_Netbios");
            }
            else
                throw new Exception("Unhandled realm name mode");
            realmManagementService.SetRealmSettings(realm, settings);
        }

        /// <summary>
        /// CreateRealmSync, GetRealmSync and SetRealmSync share CheckRealmSyncParams for the
        /// parameter object. The get and set variants also check the target realm with CheckRealm.
        /// </summary>
        public CreateSyncRealmResult CreateRealmSync(RealmSyncParams syncParams)
        {
            ApiParamsValidator.CheckRealmSyncParams(syncParams, "syncParams");
            return realmManagementService.CreateRealmSync(syncParams);
        }

        public GetSyncRealmResult GetRealmSync(UserRealm realm)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            return realmManagementService.GetRealmSync(realm);

        }

        public SetSyncRealmResult SetRealmSync(UserRealm realm, RealmSyncParams syncParams)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckRealmSyncParams(syncParams, "syncParams");
            return realmManagementService.SetRealmSync(realm, syncParams);
        }

        #endregion


        #region Hard Token

        /// <summary>
        /// GetHardTokens and GetAvailableHardTokens are two separate queries on the hard-token
        /// service; no filtering happens in this class.
        /// </summary>
        public IList<HardToken> GetHardTokens()
        {
            return this.hardTokenManagementService.GetHardTokens();
        }

        public IList<HardToken> GetAvailableHardTokens()
        {
            return this.hardTokenManagementService.GetAvailableHardTokens();
        }

        /// <summary>
        /// Deletes one token. DeleteHardTokens_Multiaction uses the service's batch
        /// DeleteHardTokens instead of calling this method per item.
        /// </summary>
        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(hardTokenSerialNumber, "hardTokenSerialNumber");
            this.hardTokenManagementService.DeleteHardToken(hardTokenSerialNumber);
        }

        /// <summary>
        /// Every serial number is checked before the single batch call, so all checks have finished
        /// before any deletion starts.
        /// </summary>
        public void DeleteHardTokens_Multiaction(List<string> hardTokenSerialNumbers)
        {
            ApiParamsValidator.CheckNotNull(hardTokenSerialNumbers, "hardTokenSerialNumbers");
            ApiParamsValidator.CheckMaxNumber((uint)hardTokenSerialNumbers.Count, "hardTokenSerialNumbers", multiactionMaxNumber);
            foreach (var hardTokenSerialNumber in hardTokenSerialNumbers)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(hardTokenSerialNumber, "hardTokenSerialNumber");
            }
            this.hardTokenManagementService.DeleteHardTokens(hardTokenSerialNumbers);
        }

        public void AssignHardToken(string hardTokenSerialNumber, UserRealm realm, string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(hardTokenSerialNumber, "hardTokenSerialNumber");
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            this.hardTokenManagementService.AssignHardToken(hardTokenSerialNumber, realm, username);
        }

        public void RevokeHardTokenFromUser(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            hardTokenManagementService.RevokeHardTokenFromUser(realm, username);
        }

        /// <summary>
        /// Unlike DeleteHardTokens_Multiaction, entries are checked and revoked one at a time
        /// through RevokeHardTokenFromUser. If the check or the revocation for the third entry
        /// throws, the first two users have already lost their tokens.
        /// </summary>
        public void RevokeHardTokenFromUser_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                RevokeHardTokenFromUser(userWithRealm.Realm, userWithRealm.Username);
            }
        }

        /// <summary>
        /// Also used per entry by RevokeHardToken_Multiaction, so its serial-number check applies
        /// to each list item there.
        /// </summary>
        public void RevokeHardToken(string hardTokenSerialNumber)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(hardTokenSerialNumber, "hardTokenSerialNumber");
            this.hardTokenManagementService.RevokeHardToken(hardTokenSerialNumber);
        }

        /// <summary>
        /// Revokes serial numbers one by one through RevokeHardToken, so a failure stops the loop
        /// with the earlier tokens already revoked.
        /// </summary>
        public void RevokeHardToken_Multiaction(List<string> hardTokenSerialNumbers)
        {
            ApiParamsValidator.CheckNotNull(hardTokenSerialNumbers, "hardTokenSerialNumbers");
            ApiParamsValidator.CheckMaxNumber((uint)hardTokenSerialNumbers.Count, "hardTokenSerialNumbers", multiactionMaxNumber);
            foreach (var hardTokenSerialNumber in hardTokenSerialNumbers)
            {
                this.RevokeHardToken(hardTokenSerialNumber);
            }
        }


        /// <summary>
        /// All three values must pass the non-empty check before the hard-token service receives
        /// them.
        /// </summary>
        public void ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(hardTokenSerialNumber, "hardTokenSerialNumber");
            ApiParamsValidator.CheckNotNullAndNotEmpty(firstOtp, "firstOtp");
            ApiParamsValidator.CheckNotNullAndNotEmpty(secondOtp, "secondOtp");
            this.hardTokenManagementService.ResynchronizeHardToken(hardTokenSerialNumber, firstOtp, secondOtp);
        }

        /// <summary>
        /// Only the PSKC contents are checked. pskcPassword is forwarded without a check, so null
        /// or empty values reach the service unchanged.
        /// </summary>
        public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents, string pskcPassword)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(pskcContents, "pskcContents");
            return this.hardTokenManagementService.ImportHardTokensFromPskc(pskcContents, pskcPassword);
        }

        #endregion

        public List<string> GetAllNotificationTypes()
        {
            return notifications.GetAllTypes();
        }

        #region Core Settings

        /// <summary>
        /// Reads through a fresh CoreSettingsAccess built with null in the position where
        /// SetCoreSettings passes reportEvents. The true argument is passed to GetAllSettings as
        /// is.
        /// </summary>
        public CoreSettings GetCoreSettings()
        {
            return new Core.SettingsAccess.CoreSettingsAccess(storageProvider.Get().settingsProvider, null).GetAllSettings(true);
        }

        /// <summary>
        /// Delivery and MobileAppTokenName get dedicated checks. Set also receives
        /// AttributeValidator as a callback, so Set can judge attribute names against the
        /// user-properties store.
        /// </summary>
        public void SetCoreSettings(CoreSettings settings)
        {
            ApiParamsValidator.CheckNotNull(settings, "settings");
            ApiParamsValidator.CheckDeliveryOption(settings.Delivery, "settings.Delivery");
            ApiParamsValidator.CheckMobileAppTokenName(settings.MobileAppTokenName, "settings.MobileAppTokenName");
            new Core.SettingsAccess.CoreSettingsAccess(storageProvider.Get().settingsProvider, reportEvents).Set(settings, this.AttributeValidator);
        }
        /// <summary>
        /// Only an explicit false from IsPropertyUsable rejects a name; both true and a null answer
        /// accept it. A property reported as unusable returns false here, and one the store returns
        /// null for returns true.
        /// </summary>
        private bool AttributeValidator(string name)
        {
            var mobileAttribute = storageProvider.Get().userProperties.IsPropertyUsable(name);
            if (mobileAttribute.HasValue && mobileAttribute.Value == false)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Components

        /// <summary>
        /// A null componentType selects every type from ComponentTypesRepository. Otherwise the
        /// list is narrowed to the type whose Key matches exactly, which leaves it empty when
        /// nothing matches. For each remaining type, settings come from a new
        /// ComponentTypeSettingsAccess and the component count from componentSettingsService.
        /// </summary>
        public List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(string componentType)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            var ret = new List<ComponentTypeInfoWithSettings>();
            var types = ComponentTypesRepository.Get();
            if (componentType != null)
            {
                types = types.Where(t => t.Key == componentType).ToList();
            }
            foreach (var mt in types)
            {
                var mtWithSettings = new ComponentTypeInfoWithSettings();
                mtWithSettings.Info = mt;
                mtWithSettings.Settings = new SettingsAccess.ComponentTypeSettingsAccess(storageProvider.Get().settingsProvider).GetComponentTypeSettings(mt.Key);
                mtWithSettings.Count = componentSettingsService.GetComponentCount(mt.Key);
                ret.Add(mtWithSettings);
            }
            return ret;
        }

        /// <summary>
        /// Selects types the same way as GetComponentTypeSettings and forwards listsLimit unchanged
        /// to every per-type statistics query.
        /// </summary>
        public List<ComponentTypeWithStatistics> GetComponentTypeStatistics(string componentType, int? listsLimit)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            var ret = new List<ComponentTypeWithStatistics>();
            var types = ComponentTypesRepository.Get();
            if (componentType != null)
            {
                types = types.Where(t => t.Key == componentType).ToList();
            }
            foreach (var mt in types)
            {
                var mtWithStatistics = new ComponentTypeWithStatistics();
                mtWithStatistics.Info = mt;
                mtWithStatistics.Statistics = componentSettingsService.GetComponentStatistics(mt.Key, listsLimit);
                ret.Add(mtWithStatistics);
            }
            return ret;
        }

        /// <summary>
        /// Works in two passes. First, the whitelist strings of all entries are parsed, so an
        /// invalid IP list in any entry throws before anything is saved. Second, each entry's
        /// settings are checked and written.
        /// </summary>
        public void SetComponentTypeSettings(List<ComponentTypeWithSettings> componentTypes)
        {
            ApiParamsValidator.CheckNotNull(componentTypes, "componentTypes");

            List<string> ErrorsList = new List<string>();
            List<string> WarningsList = new List<string>();

            //check IP list validity in preliminary loop
            foreach (var mt in componentTypes)
            {
                //check IP address list
                if (mt.Settings?.PerComponentTypeWhitelistIpList != null)
                {
                    try
                    {
                        //create empty whitelist
                        var whitelist = new WELVALIA.Utilities.Whitelist.Whitelist();

                        //try to fill list directly, if IP list is invalid, exception will be thrown
                        whitelist.ParseFrom(mt.Settings.PerComponentTypeWhitelistIpList);
                    }
                    catch (WelvaliaException ex)
                    {
                        // The parse error is rethrown with the prefix "invalid IP list: " followed
                        // by the parser's message. The parsed whitelist is discarded because this
                        // pass only validates. Exceptions other than WelvaliaException propagate
                        // unchanged.
                        throw new WelvaliaException("invalid IP list: " + ex.Message);
                    }
                }
            }

            // index advances only for entries whose Settings is non-null. With the entries [no
            // settings, settings], the second entry is reported as componentTypes[0].
            int index = 0;
            foreach (var mt in componentTypes)
            {
                if (mt.Settings != null)
                {
                    string argumentInfo = string.Format("componentTypes[{0}]", index++);
                    ApiParamsValidator.CheckNotNull(mt.Info, argumentInfo, "Info");
                    ApiParamsValidator.CheckNotNullAndNotEmpty(mt.Info.Key, argumentInfo, "Info.Key");
                    // When present, OfflineOtpsCountSetting is checked against an upper bound of
                    // 1000 and then a lower bound of 20.
                    if (mt.Settings.LocalLoginSettings?.OfflineOtpsCountSetting != null)
                    {
                        ApiParamsValidator.CheckMaxNumber((uint)mt.Settings.LocalLoginSettings.OfflineOtpsCountSetting.Value, "OfflineOtpsCountSetting", 1000u);
                        ApiParamsValidator.CheckMinNumber((uint)mt.Settings.LocalLoginSettings.OfflineOtpsCountSetting.Value, "OfflineOtpsCountSetting", 20u);
                    }
                    // Each type is written right after its own checks. A failing check on the
                    // third entry therefore leaves the first two entries already saved.
                    new SettingsAccess.ComponentTypeSettingsAccess(storageProvider.Get().settingsProvider).SetComponentTypeSettings(mt.Info.Key, mt.Settings);
                }
            }
        }

        public List<ComponentInfoWithSettings> GetComponentSettings(string componentType)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            return componentSettingsService.GetComponentSettings(componentType);
        }

        /// <summary>
        /// Every entry is checked before the single SetComponentSettings call. SolutionKey may be
        /// null, but a non-null value must pass the length check.
        /// </summary>
        public void SetComponentSettings(string componentType, List<ComponentWithSettings> components)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            ApiParamsValidator.CheckNotNull(components, "components");
            ApiParamsValidator.CheckMaxNumber((uint)components.Count, "components", multiactionMaxNumber);
            int index = 0;
            foreach (var comp in components)
            {
                var argumentInfo = string.Format("components[{0}]", index++);
                ApiParamsValidator.CheckNotNull(comp.Info, argumentInfo, "Info");
                ApiParamsValidator.CheckNotNullAndNotEmpty(comp.Info.Key, argumentInfo, "Info.Key");
                ApiParamsValidator.CheckNotNull(comp.Settings, argumentInfo, "Settings");
                if (comp.Settings.SolutionKey != null)
                    ApiParamsValidator.CheckNotTooLong(comp.Settings.SolutionKey, "component.Settings.SolutionKey");
            }
            componentSettingsService.SetComponentSettings(componentType, components);
        }

        /// <summary>
        /// Unregisters one component. UnregisterComponentByKeys_Multiaction calls the same service
        /// method once per key.
        /// </summary>
        public void UnregisterComponentByKey(string componentType, string key)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            ApiParamsValidator.CheckNotNullAndNotEmpty(key, "key");
            componentSettingsService.UnregisterComponentByKey(componentType, key);
        }

        /// <summary>
        /// Keys are checked and unregistered one at a time, so a key that fails its check stops the
        /// loop after the earlier keys were already unregistered.
        /// </summary>
        public void UnregisterComponentByKeys_Multiaction(string componentType, List<string> keys)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            ApiParamsValidator.CheckNotNull(keys, "keys");
            ApiParamsValidator.CheckMaxNumber((uint)keys.Count, "keys", multiactionMaxNumber);
            foreach (var key in keys)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(key, "key");
                componentSettingsService.UnregisterComponentByKey(componentType, key);
            }
        }

        #endregion

        #region Api Consumers Settings

        /// <summary>
        /// Each stored customer credential is passed through ConvertToPublic, so callers receive
        /// ApiConsumerSettingsPublic objects.
        /// </summary>
        public List<ApiConsumerSettingsPublic> GetApiCredentials()
        {
            return new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider)
                .GetAllConsumerSettingsCustomerCredentials()
                .Select(o => SettingsAccess.ApiSettingsAccess.ConvertToPublic(o))
                .ToList();
        }

        /// <summary>
        /// ConvertToPublic is applied to whatever GetCustomerCredentialsByUsername returns for the
        /// checked username.
        /// </summary>
        public ApiConsumerSettingsPublic GetApiCredentialsByUsername(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            var o = new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).GetCustomerCredentialsByUsername(username);
            return SettingsAccess.ApiSettingsAccess.ConvertToPublic(o);
        }

        /// <summary>
        /// Same conversion as GetApiCredentials, but applied to component credentials instead of
        /// customer credentials.
        /// </summary>
        public List<ApiConsumerSettingsPublic> GetComponentApiCredentials()
        {
            return new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider)
                .GetAllConsumerSettingsComponentCredentials()
                .Select(o => SettingsAccess.ApiSettingsAccess.ConvertToPublic(o))
                .ToList();
        }

        public ApiConsumerSettingsPublic GetComponentApiCredentialsByUsername(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            var o = new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).GetComponentCredentialsByUsername(username);
            return SettingsAccess.ApiSettingsAccess.ConvertToPublic(o);
        }

        /// <summary>
        /// The name and the update parameters are checked. The updated record is then converted
        /// with ConvertToPublic, like the read methods.
        /// </summary>
        public ApiConsumerSettingsPublic UpdateApiCredentials(string username, ApiConsumerSettingsUpdate updateParams)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckApiConsumerSettings(updateParams, "updateParams");
            return SettingsAccess.ApiSettingsAccess.ConvertToPublic(new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).UpdateCustomerCredentials(username, updateParams));
        }

        /// <summary>
        /// The name must pass CheckValidName; both API flags are passed to NewCustomerCredentials
        /// unchanged.
        /// </summary>
        public ApiConsumerSettingsPublic CreateApiCredentials(string credentialsName, bool enableAuthApi, bool enableManagementApi)
        {
            ApiParamsValidator.CheckValidName(credentialsName, "credentialsName");
            return new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).NewCustomerCredentials(credentialsName, enableAuthApi, enableManagementApi);
        }

        public void DeleteApiCredentials(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).RemoveCustomerCredentials(username);
        }

        /// <summary>
        /// All names are checked before the single RemoveCustomerCredentials overload that takes
        /// the whole list.
        /// </summary>
        public void DeleteApiCredentials_Multiaction(List<string> usersNames)
        {
            ApiParamsValidator.CheckNotNull(usersNames, "usersNames");
            ApiParamsValidator.CheckMaxNumber((uint)usersNames.Count, "usersNames", multiactionMaxNumber);
            foreach (var userName in usersNames)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(userName, "username");
            }
            new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).RemoveCustomerCredentials(usersNames);
        }

        /// <summary>
        /// The stored credentials are looked up first, and a CoreComputer entry is refused.
        /// Credentials are removed before components. With deleteComponents set, components
        /// registered under "API?" plus the username are unregistered as well; username "node2"
        /// gives the key "API?node2".
        /// </summary>
        public void DeleteComponentApiCredentials(string username, bool deleteComponents)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            var settingsAccess = new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider);
            if (settingsAccess.GetComponentCredentialsByUsername(username).CoreComputer)
            {
                throw new WelvaliaException("Cannot delete Authentication Server computer");
            }
            settingsAccess.RemoveComponentCredentials(username);
            if (deleteComponents)
            {
                componentSettingsService.UnregisterAllComponentsByKey("API?" + username);
            }
        }

        /// <summary>
        /// All names are checked first, then deleted one by one through
        /// DeleteComponentApiCredentials. A CoreComputer entry third in the list therefore throws
        /// after the first two have been deleted.
        /// </summary>
        public void DeleteComponentApiCredentials_Multiaction(List<string> usersNames, bool deleteComponents)
        {
            ApiParamsValidator.CheckNotNull(usersNames, "usersNames");
            ApiParamsValidator.CheckMaxNumber((uint)usersNames.Count, "usersNames", multiactionMaxNumber);
            foreach (var userName in usersNames)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(userName, "username");
            }
            foreach (var userName in usersNames)
            {
                DeleteComponentApiCredentials(userName, deleteComponents);
            }
        }
        /// <summary>
        /// Also called by DeleteWebConsoleUserInternal after the user record itself has been
        /// removed.
        /// </summary>
        public void DeleteWebAdminApiCredentials(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            new SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).RemoveWebAdminCredentials(username);
        }



        #endregion

        #region Radius

        /// <summary>
        /// componentKey is required in both branches. A null client creates a new entry through
        /// NewClient. A supplied client must pass CheckRadiusClient and is stored with
        /// CreateClient.
        /// </summary>
        public RadiusClientSettings CreateRadiusClient(RadiusClientSettings client, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            if (client == null)
                return new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).NewClient(componentKey);
            else
            {
                ApiParamsValidator.CheckRadiusClient(client, "client");
                return new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).CreateClient(client, componentKey);
            }
        }

        /// <summary>
        /// Every RADIUS method checks the component key and builds a new RadiusSettingsAccess over
        /// the current settings provider.
        /// </summary>
        public List<RadiusClientSettings> GetRadiusClients(string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            return new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).GetClientListForServer(componentKey);
        }

        public void DeleteRadiusClient(string id, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(id, "id");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).RemoveClient(id, componentKey);
        }

        public void UpdateRadiusClient(RadiusClientSettings client, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            ApiParamsValidator.CheckRadiusClient(client, "client");
            new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).UpdateClient(client, componentKey);
        }

        public RadiusClientSettings GetRadiusClientById(string id, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(id, "id");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            return new SettingsAccess.RadiusSettingsAccess(storageProvider.Get().settingsProvider).GetClientById(id, componentKey);
        }

        #endregion

        #region Identity Provider
        /// <summary>
        /// Follows the pattern of the RADIUS client methods, except that creation has no null
        /// branch: the configuration must always pass CheckIdentityProviderConfiguration.
        /// </summary>
        public IdentityProviderConfiguration CreateIdentityProviderConfiguration(IdentityProviderConfiguration configuration, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            ApiParamsValidator.CheckIdentityProviderConfiguration(configuration, "configuration");
            return new SettingsAccess.IdentityProviderSettingsAccess(storageProvider.Get().settingsProvider).CreateConfiguration(configuration, componentKey);
        }

        public List<IdentityProviderConfiguration> GetIdentityProviderConfigurations(string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            return new SettingsAccess.IdentityProviderSettingsAccess(storageProvider.Get().settingsProvider).GetConfigurationListForServer(componentKey);
        }

        public void DeleteIdentityProviderConfiguration(string id, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(id, "id");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            new SettingsAccess.IdentityProviderSettingsAccess(storageProvider.Get().settingsProvider).RemoveConfiguration(id, componentKey);
        }

        public void UpdateIdentityProviderConfiguration(IdentityProviderConfiguration configuration, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            ApiParamsValidator.CheckIdentityProviderConfiguration(configuration, "configuration");
            new SettingsAccess.IdentityProviderSettingsAccess(storageProvider.Get().settingsProvider).UpdateConfiguration(configuration, componentKey);
        }

        public IdentityProviderConfiguration GetIdentityProviderConfigurationById(string id, string componentKey)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(id, "id");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            return new SettingsAccess.IdentityProviderSettingsAccess(storageProvider.Get().settingsProvider).GetConfigurationById(id, componentKey);
        }

        #endregion

        #region Core Servers

        /// <summary>
        /// Returns whatever serversFinder reports. DeleteServer, by contrast, edits the storage's
        /// servers collection directly.
        /// </summary>
        public List<Server> GetServers()
        {
            return serversFinder.FindServers();
        }

        /// <summary>
        /// The host running this code cannot be deleted. The name is compared with
        /// NetworkProperties.HostName using string ==, an ordinal, case-sensitive comparison.
        /// </summary>
        public void DeleteServer(string name)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(name, "name");

            if (name == NetworkProperties.HostName)
            {
                throw new WelvaliaException("Cannot delete the current server.");
            }

            storageProvider.Get().servers.DeleteServer(name);
        }

        #endregion


        #region Authentication


        public UserProfile GetUserProfile(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty((string)username, "username");
            return authenticationService.GetUserProfile(realm, username);
        }

        /// <summary>
        /// Provision checks username with CheckValidName, whereas most user methods here use
        /// CheckNotNullAndNotEmpty.
        /// </summary>
        public string Provision(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckValidName((string)username, "username");
            return authenticationService.Provision(realm, username);
        }

        public WELVALIA.Services.Interfaces.ApiDTOs.ProvisioningLinkQR ProvisionWithQR(UserRealm realm, string username, string qrImageFormat = null, bool? qrOneBitPixel = null, int? qrSize = null)
        {
            return authenticationService.ProvisionWithQR(realm, username, qrImageFormat, qrOneBitPixel, qrSize);
        }

        public void Deprovision(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            authenticationService.Deprovision(realm, username);
        }

        /// <summary>
        /// Every entry's realm and username are checked before one batch Deprovision call on the
        /// authentication service.
        /// </summary>
        public void Deprovision_Multiaction(List<WELVALIA.Services.Interfaces.ApiDTOs.UsernameWithRealm> usersWithRealm)
        {
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                ApiParamsValidator.CheckRealm(userWithRealm.Realm, "realm");
                ApiParamsValidator.CheckNotNullAndNotEmpty((string)userWithRealm.Username, "username");
            }
            authenticationService.Deprovision(usersWithRealm);
        }

        /// <summary>
        /// Each of the five flags is optional: null leaves that type untouched, false calls the
        /// matching Disable method and true the Enable method. They are applied in the order SMS,
        /// soft tokens, push, hard tokens, FIDO. If one call throws, the changes made before it
        /// remain.
        /// </summary>
        public void SetAuthenticationTypes(UserRealm realm, string username, AuthenticationTypes_Optional authenticationTypes)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNull(authenticationTypes, "authenticationTypes");
            if (authenticationTypes.Sms != null)
            {
                if (authenticationTypes.Sms.Value == false)
                    authenticationService.DisableSmsOtps(realm, username);
                else
                    authenticationService.EnableSmsOtps(realm, username);
            }
            if (authenticationTypes.SoftTokens != null)
            {
                if (authenticationTypes.SoftTokens.Value == false)
                    authenticationService.DisableSoftTokens(realm, username);
                else
                    authenticationService.EnableSoftTokens(realm, username);
            }
            if (authenticationTypes.SoftTokensPush != null)
            {
                if (authenticationTypes.SoftTokensPush.Value == false)
                    authenticationService.DisableSoftTokensPush(realm, username);
                else
                    authenticationService.EnableSoftTokensPush(realm, username);
            }
            if (authenticationTypes.HardTokens != null)
            {
                if (authenticationTypes.HardTokens.Value == false)
                    authenticationService.DisableHardTokens(realm, username);
                else
                    authenticationService.EnableHardTokens(realm, username);
            }
            if (authenticationTypes.FIDO != null)
            {
                if (authenticationTypes.FIDO.Value == false)
                    authenticationService.DisableFIDO(realm, username);
                else
                    authenticationService.EnableFIDO(realm, username);
            }
        }

        /// <summary>
        /// All users are checked before any change is made; SetAuthenticationTypes then runs per
        /// user and repeats the checks. If the service throws for the fifth user, the first four
        /// are already changed.
        /// </summary>
        public void SetAuthenticationTypes_Multiaction(List<UsernameWithRealm> usersWithRealm, AuthenticationTypes_Optional authenticationTypes)
        {
            ApiParamsValidator.CheckNotNull(authenticationTypes, "authenticationTypes");
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                ApiParamsValidator.CheckRealm(userWithRealm.Realm, "realm");
                ApiParamsValidator.CheckNotNullAndNotEmpty((string)userWithRealm.Username, "username");
            }
            foreach (var userWithRealm in usersWithRealm)
            {
                SetAuthenticationTypes(userWithRealm.Realm, userWithRealm.Username, authenticationTypes);
            }
        }

        public void SetUserProfileParams(UserRealm realm, string username, ProfileParams profileParams)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty((string)username, "username");
            ApiParamsValidator.CheckNotNull(profileParams, "profileParams");
            authenticationService.SetUserProfileParams(realm, username, profileParams);
        }

        /// <summary>
        /// The per-user checks happen inside SetUserProfileParams, so entries are validated and
        /// updated one at a time rather than all checked up front.
        /// </summary>
        public void SetUserProfileParams_Multiaction(List<UsernameWithRealm> usersWithRealm, ProfileParams profileParams)
        {
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckNotNull(profileParams, "profileParams");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                SetUserProfileParams(userWithRealm.Realm, userWithRealm.Username, profileParams);
            }
        }


        public void UnlockUser(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty((string)username, "username");
            authenticationService.UnlockUser(realm, username);
        }


        /// <summary>
        /// Every entry is checked before the single UnlockUsers batch call.
        /// </summary>
        public void UnlockUsers_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                ApiParamsValidator.CheckRealm(userWithRealm.Realm, "realm");
                ApiParamsValidator.CheckNotNullAndNotEmpty((string)userWithRealm.Username, "username");
            }
            authenticationService.UnlockUsers(usersWithRealm);
        }


        /// <summary>
        /// CheckRealm gets an extra argument, true, here and nowhere else in this class.
        /// categoryFilter and structurePath are forwarded as given.
        /// </summary>
        public List<UserProfile> GetUserList(UserRealm realm, string categoryFilter, string structurePath)
        {
            ApiParamsValidator.CheckRealm(realm, "realm", true);
            return authenticationService.GetUserList(realm, categoryFilter, structurePath);
        }

        /// <summary>
        /// System realms cannot receive users. The final null argument to CreateUser is passed as
        /// is.
        /// </summary>
        public void CreateUser(UserRealm realm, string username, string phone, string email, string displayname)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckValidName(username, "username");
            if (realm.Type == "system")
                throw new Exception("Cannot create users in system realms");
            authenticationService.CreateUser(realm, username, phone, email, displayname, null);
        }

        /// <summary>
        /// The user record is created in the web console realm first, and the credentials are
        /// stored second. If storing the credentials fails, the user record already exists.
        /// </summary>
        public void CreateWebConsoleUser(string username, string phone, string password, string email, string displayname)
        {
            ApiParamsValidator.CheckValidName(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(password, "password");
            authenticationService.CreateUser(WELVALIA.Utilities.Realms.StandardRealms.CreateRealmForWebConsole, username, phone, email, displayname, null);
            new Core.SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).NewWebConsoleCredentials(username, password);

        }

        /// <summary>
        /// Takes the same two steps as CreateWebConsoleUser, but stores a caller-supplied password
        /// hash and salt instead of a plain password.
        /// </summary>
        public void CreateWebConsoleUserWithSalt(string username, string phone, string email, string displayname, string passwordHashed, string passwordSalt)
        {
            ApiParamsValidator.CheckValidName(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(passwordHashed, "passwordHashed");
            ApiParamsValidator.CheckNotNullAndNotEmpty(passwordSalt, "passwordSalt");
            authenticationService.CreateUser(WELVALIA.Utilities.Realms.StandardRealms.CreateRealmForWebConsole, username, phone, email, displayname, null);
            new Core.SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).NewWebConsoleCredentials(username, passwordHashed, passwordSalt);
        }

        public void DeleteUser(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            if (realm.Type == "system")
                throw new Exception("Cannot delete users in system realms");
            authenticationService.DeleteUser(realm, username);
        }

        /// <summary>
        /// An entry in a system realm rejects the whole list during the checks, before DeleteUsers
        /// is called.
        /// </summary>
        public void DeleteUsers_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            ApiParamsValidator.CheckNotNull(usersWithRealm, "usersWithRealm");
            ApiParamsValidator.CheckMaxNumber((uint)usersWithRealm.Count, "usersWithRealm", multiactionMaxNumber);
            foreach (var userWithRealm in usersWithRealm)
            {
                ApiParamsValidator.CheckRealm(userWithRealm.Realm, "realm");
                ApiParamsValidator.CheckNotNullAndNotEmpty(userWithRealm.Username, "username");
                if (userWithRealm.Realm.Type == "system")
                    throw new Exception("Cannot delete users in system realms");
            }
            authenticationService.DeleteUsers(usersWithRealm);
        }

        /// <summary>
        /// A GetUsersCount result of -1 is treated as a processing error, and 1 as the last
        /// remaining admin; both are refused. The web console admin who is logged in cannot delete
        /// their own account, and that name comparison ignores case, so "Admin" matches "admin".
        /// </summary>
        public void DeleteWebConsoleUser(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            var realm = WELVALIA.Utilities.Realms.StandardRealms.CreateRealmForWebConsole;
            var countAdmins = authenticationService.GetUsersCount(realm);
            if (countAdmins == -1)
                throw new WelvaliaUserInvalidOperationException("Error processing Admin users");
            else if (countAdmins == 1)
                throw new WelvaliaUserInvalidOperationException("Cannot delete last Admin user");

            var loggedInUser = Services.WcfSecurityChecks.GetLoggedInUser();
            if (loggedInUser.Type == LoggedInUserType.WEB_CONSOLE_ADMIN && loggedInUser.Name.Equals(username, StringComparison.InvariantCultureIgnoreCase))
                throw new WelvaliaUserInvalidOperationException("Cannot delete user you are currently using");

            DeleteWebConsoleUserInternal(username);
        }

        /// <summary>
        /// Each name goes through the full DeleteWebConsoleUser checks in turn. With two admins
        /// left, a list naming both deletes the first one and then fails on the second as the last
        /// admin.
        /// </summary>
        public void DeleteWebConsoleUsers_Multiaction(List<string> adminsNames)
        {
            ApiParamsValidator.CheckNotNull(adminsNames, "adminsNames");
            ApiParamsValidator.CheckMaxNumber((uint)adminsNames.Count, "adminsNames", multiactionMaxNumber);
            foreach (var adminName in adminsNames)
            {
                DeleteWebConsoleUser(adminName);
            }
        }

        /// <summary>
        /// Skips the last-admin and self-deletion checks of DeleteWebConsoleUser; only a -1 count
        /// is refused. The user record is deleted before the matching web admin credentials.
        /// </summary>
        public void DeleteWebConsoleUserInternal(string username)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            var realm = WELVALIA.Utilities.Realms.StandardRealms.CreateRealmForWebConsole;

            authenticationService.GetUsersCount(realm);
            var countAdmins = authenticationService.GetUsersCount(realm);
            if (countAdmins == -1)
                throw new WelvaliaUserInvalidOperationException("Error processing Admin users");


            authenticationService.DeleteUser(realm, username);
            DeleteWebAdminApiCredentials(username);
        }

        public void ChangeWebConsoleUserPassword(string username, string currentPassword, string newPassword)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNullAndEqual(currentPassword, "currentPassword", newPassword, "newPassword");
            //check current password to be sure admin that is changing really knows the password (no authentication when accessing admin's console to save time)
            if (Services.WcfSecurityChecks.ValidateWebAdminCredentials(username, currentPassword) == false)
            {
                throw new WelvaliaUserInvalidPasswordException();
            }
            // The new password is written only after the current one has been verified.
            new Core.SettingsAccess.ApiSettingsAccess(storageProvider.Get().settingsProvider).ChangeWebConsoleUserPassword(username, newPassword);
        }

        /// <summary>
        /// The realm carries auto-registration parameters, but only the common realm check and the
        /// username check run here.
        /// </summary>
        public void AutoRegisterUser(UserRealm_WithAutoRegParams realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty((string)username, "username");
            authenticationService.AutoRegisterUser(realm, username);
        }

        #endregion


        #region Statistics

        /// <summary>
        /// listsLimit is forwarded unchanged to the authentication service's statistics query.
        /// </summary>
        public UserStatistics GetUserStatistics(int? listsLimit)
        {
            return authenticationService.GetUserStatistics(listsLimit);
        }

        #endregion

        #region MRK

        /// <summary>
        /// All four identifiers are checked; the fourth argument to the MRK service is always null
        /// from this method.
        /// </summary>
        public WELVALIA.Services.Interfaces.DTOs.Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(UserRealm realm, string username, string componentKey, string componentType)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentKey, "componentKey");
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            return mrkManagmenetService.GetMasterRecoveryKeyAndInvalidateAfterLogin(realm, username, componentKey, null, componentType);
        }

        #endregion


        #region Product version state

        public ProductVersionState GetProductVersionState()
        {
            return productVersionService.GetProductVersionState();
        }

        #endregion

        #region System management

        /// <summary>
        /// A shortcut for GetPropertiesForCustomizableFields with the field type fixed to
        /// MobileNumber.
        /// </summary>
        public IList<SchemaProperty> GetMobileNumberProperties(bool preferred)
        {
            return systemManagementService.GetPropertiesForCustomizableFields(preferred, CustomizableFieldTypes.MobileNumber);
        }
        public IList<SchemaProperty> GetPropertiesForCustomizableFields(bool preferred, CustomizableFieldTypes fieldType)
        {
            return systemManagementService.GetPropertiesForCustomizableFields(preferred, fieldType);
        }
        public IList<WELVALIA.Services.Interfaces.DTOs.Group> GetGroups()
        {
            return systemManagementService.GetGroups();
        }
        public IList<WELVALIA.Services.Interfaces.DTOs.SchemaProperty> GetUserProperties()
        {
            return systemManagementService.GetUserProperties();
        }
        /// <summary>
        /// Realm and username are both checked before the system management service is asked to
        /// invalidate the cached entry.
        /// </summary>
        public void InvalidateCachedUser(UserRealm realm, string username)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            systemManagementService.InvalidateCachedUser(realm, username);
        }
        #endregion

        #region Invitation

        /// <summary>
        /// maxUsages is unsigned, so zero is the only value CheckPositiveNumber can refuse. The
        /// name must pass CheckValidName, and expires must pass CheckValidDateTime.
        /// </summary>
        public WELVALIA.Services.Interfaces.DTOs.Invitation CreateInvitation(string name, DateTime expires, uint maxUsages)
        {
            ApiParamsValidator.CheckValidName(name, "name");
            ApiParamsValidator.CheckValidDateTime(expires, "expires");
            ApiParamsValidator.CheckPositiveNumber(maxUsages, "maxUsages");
            return invitationService.CreateInvitation(name, expires, maxUsages);
        }

        public List<WELVALIA.Services.Interfaces.DTOs.Invitation> GetInvitations()
        {
            return invitationService.GetInvitations();
        }

        public void CancelInvitation(string name)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(name, "name");
            invitationService.CancelInvitation(name);
        }

        /// <summary>
        /// Each name is checked and cancelled in turn through CancelInvitation, so a failure stops
        /// the loop after the earlier cancellations.
        /// </summary>
        public void CancelInvitations_Multiaction(List<string> names)
        {
            ApiParamsValidator.CheckNotNull(names, "names");
            ApiParamsValidator.CheckMaxNumber((uint)names.Count, "names", multiactionMaxNumber);
            foreach (var name in names)
            {
                CancelInvitation(name);
            }
        }

        public WELVALIA.Services.Interfaces.DTOs.CoreServerInfo GetCoreServerInfo()
        {
            return invitationService.GetCoreServerInfo();
        }

        public WELVALIA.Services.Interfaces.DTOs.CoreServerInfo SetExternalAccessSettings(string url, string thumbprint, bool noIncludeInternal)
        {
            return invitationService.SetExternalAccessSettings(url, thumbprint, noIncludeInternal);
        }

        #endregion

        #region Web console

        /// <summary>
        /// Starts from the web GUI core info and overlays license details. If the license is not
        /// activated, it fills in empty UrlInfo objects, the default application code of a new
        /// license info object and an empty TraceID instead. Any other exception from the licensing
        /// call propagates.
        /// </summary>
        public CoreInfo GetCoreInfo()
        {
            var info = webGuiService.GetCoreInfo();
            try
            {
                var licInfo = licensingService.GetLicenseInfo(null);
                // Primary instance URL info fills the user field, and secondary instance URL info
                // fills the OTP/SMS field.
                info.UrlInfo_User = licInfo.ProductInstance_Primary.UrlInfo;
                info.UrlInfo_OTPSMS = licInfo.ProductInstance_Secondary.UrlInfo;
                info.ApplicationCode = licInfo.ApplicationCode;
                info.TraceID = licInfo.TraceID;
            }
            catch (WelvaliaLicenseNotActivatedException)
            {
                info.UrlInfo_User = new Core.Licensing.Interfaces.UrlInfo();
                info.UrlInfo_OTPSMS = new Core.Licensing.Interfaces.UrlInfo();
                info.ApplicationCode = new ALRILIXProductLicInfo().ApplicationCode; // Simple way to get default product name and version, could be done otherwise
                info.TraceID = "";
            }
            return info;
        }

        #endregion

        #region Reporting

        public WELVALIA.Services.Interfaces.DTOs.ReportFilterOptions GetReportFilterOptions()
        {
            var filterOptions = new WELVALIA.Services.Interfaces.DTOs.ReportFilterOptions();
            try
            {
                filterOptions = reportEvents.GetReportFilterOptions();
            }
            catch (Exception ex)
            {
                // A WelvaliaException wrapped by the reporting layer is rethrown on its own, so
                // the client receives its message instead of the wrapper's.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(WelvaliaException))
                {
                    throw ex.InnerException;
                }
                else
                {
                    throw ex;
                }
            }
            return filterOptions;
        }

        /// <summary>
        /// A null filter skips validation and goes to the reporting layer unchanged.
        /// </summary>
        public WELVALIA.Services.Interfaces.DTOs.ReportEventUiDataResponse GetEventReport(WELVALIA.Services.Interfaces.DTOs.ReportFilter filter, int firstRowIndex, int lastRowIndex)
        {
            if (filter != null)
            {
                ApiParamsValidator.CheckReportFilter(filter, "filter");
            }
            WELVALIA.Services.Interfaces.DTOs.ReportEventUiDataResponse eventReport = null;
            try
            {
                // Blocking on .Result wraps failures from the asynchronous call in an
                // AggregateException, which is why the catch below inspects InnerException.
                eventReport = reportEvents.GetEventReportForUiAsync(filter, firstRowIndex, lastRowIndex).Result;
            }
            catch (Exception ex)
            {
                // Only an inner exception whose type is exactly WelvaliaException is unwrapped.
                // Subclasses of WelvaliaException and all other exceptions are rethrown as caught.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(WelvaliaException))
                {
                    throw ex.InnerException;
                }
                else
                {
                    throw ex;
                }
            }
            return eventReport;
        }

        /// <summary>
        /// Uses the same null-filter rule and blocking pattern as GetEventReport. The three limits
        /// are forwarded without checks.
        /// </summary>
        public WELVALIA.Services.Interfaces.DTOs.ReportGraphDataResponse GetEventReportGraph(WELVALIA.Services.Interfaces.DTOs.ReportFilter filter, int timeDataLimit, int timeLabelLimit, int pieLabelLimit)
        {
            if (filter != null)
            {
                ApiParamsValidator.CheckReportFilter(filter, "filter");
            }
            WELVALIA.Services.Interfaces.DTOs.ReportGraphDataResponse eventReport = null;
            try
            {
                eventReport = reportEvents.GetEventReportGraphAsync(filter, timeDataLimit, timeLabelLimit, pieLabelLimit).Result;
            }
            catch (Exception ex)
            {
                // This unwraps the same way as GetEventReport: only an inner exception of exact
                // type WelvaliaException is lifted out.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(WelvaliaException))
                {
                    throw ex.InnerException;
                }
                else
                {
                    throw ex;
                }
            }
            return eventReport;
        }

        /// <summary>
        /// format must be one of ReportExportExtensions. Each call gets its own directory under
        /// ReportsExportDir, named by a new GUID in "D" form (36 characters including hyphens). The
        /// file inside is named ReportsExportFileName plus "." plus format. The GUID string is
        /// returned so the caller can locate the file.
        /// </summary>
        public string GenerateEventReportExport(WELVALIA.Services.Interfaces.DTOs.ReportFilter filter, string format, int? timezoneOffset)
        {
            if (filter != null)
            {
                ApiParamsValidator.CheckReportFilter(filter, "filter");
            }
            ApiParamsValidator.CheckOneOf(WELVALIAConstants.ReportExportExtensions, format, "format");
            string sessionDirectoryName = Guid.NewGuid().ToString("D");
            string sourceFileName = WELVALIAConstants.ReportsExportFileName + "." + format;
            try
            {
                reportEvents.ExportEventReportForUiAsync(filter, format, Path.Combine(WELVALIAConstants.ReportsExportDir, sessionDirectoryName), sourceFileName, timezoneOffset).Wait();
            }
            catch (AggregateException aggregateException)
            {
                // Wait wraps failures in an AggregateException. When it holds exactly one inner
                // exception, that exception is rethrown, so the caller sees its original type.
                if (aggregateException.InnerExceptions.Count == 1)
                    throw aggregateException.InnerExceptions[0];
            }
            return sessionDirectoryName;
        }

        public bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash)
        {
            return reportEvents.CheckElasticSearchConnection(address, username, password, certificateHash);
        }

        /// <summary>
        /// Both addresses must be non-empty and pass CheckEmail, port must pass CheckPort, and the
        /// SMTP host must be non-empty. login, password and sslTls go to the sender as given.
        /// </summary>
        public void SendTestEmail(string smtp, int port, string login, string password, string senderEmail, SmtpSecurity sslTls, string targetEmail)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(senderEmail, "senderEmail");
            ApiParamsValidator.CheckNotNullAndNotEmpty(targetEmail, "targetEmail");
            ApiParamsValidator.CheckEmail(senderEmail, "senderEmail");
            ApiParamsValidator.CheckEmail(targetEmail, "targetEmail");
            ApiParamsValidator.CheckPort(port, "port");
            ApiParamsValidator.CheckNotNullAndNotEmpty(smtp, "smtp");

            emailSender.SendTestEmail(smtp, port, login, password, senderEmail, sslTls, targetEmail);
        }

        /// <summary>
        /// Runs the command against dummy attribute values for messageType, while a collecting-only
        /// provider records what the command asks for. A syntax error sets only Error, leaving
        /// Attributes, Hash and AuthorizationFileName unset; other exceptions propagate. The hash
        /// and the file name are filled in only when processing succeeds.
        /// </summary>
        public CommandInfo ValidateCommand(string command, WELVALIA.Services.Interfaces.DTOs.MessageType messageType)
        {
            ApiParamsValidator.CheckNotNull(command, "command");

            var result = new CommandInfo();
            var attributesProvider = BasicAttributesProvider.Create_WithDummyValues(messageType);
            var adAttributesProvider_collection = new AdAttributesProvider_CollectingOnly();

            try
            {
                var processor = new CommandProcessor(attributesProvider, adAttributesProvider_collection);
                processor.Process(command);

                result.Attributes = adAttributesProvider_collection.GetCollected();
                result.Hash = CommandUtils.GetHash(command);
                result.AuthorizationFileName = CommandUtils.TypeToAuthorizationFileName(messageType);
            }
            catch (WelvaliaCustomDeliveryAppSyntaxError ex)
            {
                result.Error = ex.Reason;
            }
            return result;
        }

        #endregion


        #region FIDO2

        /// <summary>
        /// Passes two fixed string arguments after displayName. displayName itself is not checked.
        /// </summary>
        public string MakeCredentialOptions(UserRealm realm, string username, string displayName)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            return authenticationService.MakeCredentialOptions(realm, username, displayName, "webconsole", "alrilixWebConsole");
        }

        /// <summary>
        /// The attestation response must be non-empty. The realm and username checks match those in
        /// MakeCredentialOptions.
        /// </summary>
        public void MakeCredential(UserRealm realm, string username, string attestationResponse)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(attestationResponse, "attestationResponse");

            authenticationService.MakeCredential(realm, username, attestationResponse);
        }

        #endregion

        #region Origin Groups

        /// <summary>
        /// Reduces the origin records from componentSettingsService to their Url strings.
        /// GetAllOriginsWithInfo returns the full records instead.
        /// </summary>
        public IList<string> GetAllOrigins()
        {
            return componentSettingsService.GetAllOrigins().Select(o => o.Url).ToList();
        }

        public IList<OriginInfo> GetAllOriginsWithInfo()
        {
            return componentSettingsService.GetAllOrigins();
        }

        #endregion

        #region Storage operations

        /// <summary>
        /// The settings are validated under the argument name "exportType" and then passed to
        /// StartExport. The export's state is read back with GetDataExportState.
        /// </summary>
        public void ExportData(DataExportSettings settings)
        {
            ApiParamsValidator.CheckDataExportSettings(settings, "exportType");
            storageOperations.StartExport(settings);
        }

        public DataExportState GetDataExportState()
        {
            return storageOperations.GetState();
        }

        #endregion
    }
}
