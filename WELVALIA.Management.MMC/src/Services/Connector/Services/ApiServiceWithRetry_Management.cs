/*
 * Implements IApiService_Management by routing each call through the inherited
 * WithAllTheHelpICanGet helper of AutoRetryableService instead of calling a service directly. The
 * base class is built from a ServiceCreator delegate and supplies the Service instance. This class
 * holds no fields and adds no logic of its own. Each member wraps one call on Service, cast to
 * IApiService_Management, in a lambda and hands it to the helper, returning the helper's result
 * unchanged where the member has a return value. Arguments are forwarded in the order received,
 * with no validation or copying here.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    /// <summary>
    /// The base class supplies Service and WithAllTheHelpICanGet. IRetryableService gets no members
    /// in this body, so anything it requires is met by inherited members.
    /// </summary>
    public class ApiServiceWithRetry_Management : AutoRetryableService<IApiService_Management>, IApiService_Management, IRetryableService
    {
        /// <summary>
        /// The ServiceCreator delegate goes straight to the base constructor. Nothing is created or
        /// called in this body, so the base class alone decides when createServiceFunction runs.
        /// </summary>
        public ApiServiceWithRetry_Management(
            AutoRetryableService<IApiService_Management>.ServiceCreator createServiceFunction)
            : base(createServiceFunction)
        {
        }

        /// <summary>
        /// Each member below follows this pattern. The call is placed in a lambda rather than made
        /// directly, so Service is read and cast only when the helper runs the lambda, and the
        /// helper decides when and how often that happens. If Service were not an
        /// IApiService_Management, the as cast would give null and the call would throw
        /// NullReferenceException inside the helper.
        /// </summary>
        public void DeleteWebConsoleUserInternal(string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteWebConsoleUserInternal(username));
        }

        /// <summary>
        /// The three strings are forwarded positionally. Because all are string, swapping
        /// currentPassword and newPassword at a call site would still compile, and nothing here
        /// checks them.
        /// </summary>
        public void ChangeWebConsoleUserPassword(string username, string currentPassword, string newPassword)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).ChangeWebConsoleUserPassword(username, currentPassword, newPassword));
        }

        public void AutoRegisterUser(UserRealm_WithAutoRegParams realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).AutoRegisterUser(realm, username));
        }

        /// <summary>
        /// listsLimit is passed through as is, and a null stays null. The wrapper supplies no
        /// default, so how an absent limit is treated is decided past this wrapper.
        /// </summary>
        public UserStatistics GetUserStatistics(int? listsLimit)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetUserStatistics(listsLimit));
        }

        /// <summary>
        /// The four arguments are captured by the lambda, so each time it runs it passes the same
        /// realm reference and the same strings as were received.
        /// </summary>
        public Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(UserRealm realm, string username, string componentKey, string componentType)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetMasterRecoveryKeyAndInvalidateAfterLogin(realm, username, componentKey, componentType));
        }

        public ProductVersionState GetProductVersionState()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetProductVersionState());
        }

        /// <summary>
        /// preferred is a plain flag forwarded unchanged. The list that comes back is the one the
        /// helper returns, with no copy or filtering here.
        /// </summary>
        public IList<SchemaProperty> GetMobileNumberProperties(bool preferred)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetMobileNumberProperties(preferred));
        }

        /// <summary>
        /// fieldType is forwarded alongside preferred without any mapping, so every
        /// CustomizableFieldTypes value, valid or not for the service, reaches it as given.
        /// </summary>
        public IList<SchemaProperty> GetPropertiesForCustomizableFields(bool preferred, CustomizableFieldTypes fieldType)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetPropertiesForCustomizableFields(preferred, fieldType));
        }

        public IList<Group> GetGroups()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetGroups());
        }

        public IList<SchemaProperty> GetUserProperties()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetUserProperties());
        }

        /// <summary>
        /// Returns nothing, so it binds to the helper's non-returning form. A void method call
        /// cannot form a value-returning lambda, so void members and value-returning members use
        /// different helper forms.
        /// </summary>
        public void InvalidateCachedUser(UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).InvalidateCachedUser(realm, username));
        }

        /// <summary>
        /// expires is passed with its DateTimeKind unchanged. maxUsages is unsigned, so a negative
        /// count cannot reach the service from here; for example, a literal -1 fails to compile
        /// rather than being passed.
        /// </summary>
        public Invitation CreateInvitation(string name, DateTime expires, uint maxUsages)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateInvitation(name, expires, maxUsages));
        }

        /// <summary>
        /// The returned List&lt;Invitation&gt; is whatever the helper hands back. No copy is made
        /// in this method, so callers that change the list change that same object.
        /// </summary>
        public List<Invitation> GetInvitations()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetInvitations());
        }

        public void CancelInvitation(string name)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).CancelInvitation(name));
        }

        /// <summary>
        /// The names list is captured by reference, not copied, so the service sees the caller's
        /// list object. The whole batch is one wrapped call rather than a loop over
        /// CancelInvitation.
        /// </summary>
        public void CancelInvitations_Multiaction(List<string> names)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).CancelInvitations_Multiaction(names));
        }

        public CoreServerInfo GetCoreServerInfo()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetCoreServerInfo());
        }

        /// <summary>
        /// url, thumbprint and noIncludeInternal go through unchanged, and the returned
        /// CoreServerInfo is passed back to the caller unchanged.
        /// </summary>
        public CoreServerInfo SetExternalAccessSettings(string url, string thumbprint, bool noIncludeInternal)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetExternalAccessSettings(url, thumbprint, noIncludeInternal));
        }

        public CoreInfo GetCoreInfo()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetCoreInfo());
        }

        /// <summary>
        /// Takes no arguments, so the lambda captures only the instance and reads Service when it
        /// runs.
        /// </summary>
        public ReportFilterOptions GetReportFilterOptions()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetReportFilterOptions());
        }

        /// <summary>
        /// firstRowIndex and lastRowIndex are neither checked nor reordered here. For example, 0
        /// and 49 reach the service as 0 and 49, and a reversed pair would reach it just as given.
        /// </summary>
        public ReportEventUiDataResponse GetEventReport(ReportFilter filter, int firstRowIndex, int lastRowIndex)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetEventReport(filter, firstRowIndex, lastRowIndex));
        }

        /// <summary>
        /// The three limits are forwarded without bounds checks, so zero or negative values are
        /// handled, or refused, past this wrapper.
        /// </summary>
        public ReportGraphDataResponse GetEventReportGraph(ReportFilter filter, int timeDataLimit, int timeLabelLimit, int pieLabelLimit)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetEventReportGraph(filter, timeDataLimit, timeLabelLimit, pieLabelLimit));
        }

        /// <summary>
        /// timezoneOffset is nullable and passed through as is; a null is not replaced by a local
        /// offset here. The returned string comes back unchanged.
        /// </summary>
        public string GenerateEventReportExport(ReportFilter filter, string format, int? timezoneOffset)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GenerateEventReportExport(filter, format, timezoneOffset));
        }

        /// <summary>
        /// The result is the service's bool, passed back as is. An exception raised inside the
        /// helper propagates from here unless the helper handles it.
        /// </summary>
        public bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CheckElasticSearchConnection(address, username, password, certificateHash));
        }

        /// <summary>
        /// MakeCredentialOptions and MakeCredential are separate wrapped calls. Nothing in this
        /// class links the string returned here to the attestationResponse passed later, so any
        /// pairing is kept by the caller or the service.
        /// </summary>
        public string MakeCredentialOptions(UserRealm realm, string username, string displayName)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).MakeCredentialOptions(realm, username, displayName));
        }

        public void MakeCredential(UserRealm realm, string username, string attestationResponse)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).MakeCredential(realm, username, attestationResponse));
        }

        public void ExportData(DataExportSettings settings)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).ExportData(settings));
        }

        public DataExportState GetDataExportState()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetDataExportState());
        }

        /// <summary>
        /// Seven arguments, five of them strings, are forwarded in the order received. The wrapper
        /// does not check the port range or whether any string is empty.
        /// </summary>
        public void SendTestEmail(string smtp, int port, string login, string password, string senderEmail,
            SmtpSecurity sslTls, string targetEmail)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SendTestEmail(smtp, port, login, password, senderEmail, sslTls, targetEmail));
        }

        public CommandInfo ValidateCommand(string command, MessageType messageType)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).ValidateCommand(command, messageType));
        }

        public void SendEvent(StatsEventData eventData)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SendEvent(eventData));
        }

        public void Activate(string username, string password)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).Activate(username, password));
        }

        /// <summary>
        /// forceUpdate is forwarded unchanged. GetLicenseStateDetail and GetLicenseStateDetail2 are
        /// independent wrapped calls returning different types, and neither builds on the other
        /// here.
        /// </summary>
        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetLicenseStateDetail(forceUpdate));
        }

        public LicenseState2 GetLicenseStateDetail2(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetLicenseStateDetail2(forceUpdate));
        }

        /// <summary>
        /// The Core.Licensing.Interfaces qualifier is resolved by searching the enclosing
        /// namespaces outward, since no using directive imports it. regAttributes is forwarded as
        /// the same dictionary object, not a copy.
        /// </summary>
        public Core.Licensing.Interfaces.ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, bool fresh)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Activate_LicenseKey(licenseKey, regAttributes, fresh));
        }

        /// <summary>
        /// Phase one and phase two are separate wrapped calls, and this class keeps no fields.
        /// Whatever connects selectedLicensePool in phase two to the email and password of phase
        /// one is therefore not stored here.
        /// </summary>
        public Core.Licensing.Interfaces.ActivateResponse Activate_BusinessAccount_PhaseOne(string email, string password)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Activate_BusinessAccount_PhaseOne(email, password));
        }

        public Core.Licensing.Interfaces.ActivateResponse Activate_BusinessAccount_PhaseTwo(string selectedLicensePool, bool fresh)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Activate_BusinessAccount_PhaseTwo(selectedLicensePool, fresh));
        }

        /// <summary>
        /// offlineLicFileContents carries the whole file as one string, and the wrapper neither
        /// reads nor parses it.
        /// </summary>
        public Core.Licensing.Interfaces.ActivateResponse Activate_Offline(string offlineLicFileContents)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Activate_Offline(offlineLicFileContents));
        }

        public Core.Licensing.Interfaces.DeactivateResponse Deactivate()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Deactivate());
        }

        public Core.Licensing.Interfaces.NotifyOnUpgradeResponse NotifyOnUpgrade()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).NotifyOnUpgrade());
        }

        public void SendFeedback(string text, string email)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SendFeedback(text, email));
        }

        /// <summary>
        /// The three filters are forwarded as given. A null categoryFilter or realmFilter is passed
        /// as null, so its meaning is decided past this wrapper.
        /// </summary>
        public IList<RealmInfo> GetRealms(bool withUserCount, string categoryFilter, UserRealm realmFilter)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetRealms(withUserCount, categoryFilter, realmFilter));
        }

        public IList<RealmCategoryInfo> GetRealmCategories()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetRealmCategories());
        }

        /// <summary>
        /// The realm parameters go in and a UserRealm_WithInfo comes back, both passed through
        /// without change.
        /// </summary>
        public UserRealm_WithInfo CreateRealm(UserRealm_WithRegParams realm)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateRealm(realm));
        }

        public void DeleteRealm(UserRealm realm)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteRealm(realm));
        }

        /// <summary>
        /// Returns the int the service reports for the call, unchanged; the wrapper does not count
        /// anything itself.
        /// </summary>
        public int DeleteEmptyRealms(string categoryFilter)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteEmptyRealms(categoryFilter));
        }

        /// <summary>
        /// fileContents holds the whole import as one string. realm and options go by reference, so
        /// the service sees the caller's options object itself.
        /// </summary>
        public RealmImportUsersResult RealmImportUsers(string fileContents, UserRealm realm,
            RealmImportOptions options)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).RealmImportUsers(fileContents, realm, options));
        }

        public void SetRealmSettings(UserRealm realm, RealmSettings settings)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetRealmSettings(realm, settings));
        }

        /// <summary>
        /// CreateRealmSync, GetRealmSync and SetRealmSync each run as their own wrapped call.
        /// Nothing here ties the result of one to the next, so any order between them is the
        /// caller's to keep.
        /// </summary>
        public CreateSyncRealmResult CreateRealmSync(RealmSyncParams syncParams)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateRealmSync(syncParams));
        }

        public GetSyncRealmResult GetRealmSync(UserRealm realm)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetRealmSync(realm));
        }

        public SetSyncRealmResult SetRealmSync(UserRealm realm, RealmSyncParams syncParams)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetRealmSync(realm, syncParams));
        }

        public IList<HardToken> GetHardTokens()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetHardTokens());
        }

        public IList<HardToken> GetAvailableHardTokens()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetAvailableHardTokens());
        }

        /// <summary>
        /// The serial number is forwarded as given, with no trimming or format check in this
        /// wrapper.
        /// </summary>
        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteHardToken(hardTokenSerialNumber));
        }

        /// <summary>
        /// This is the batch form: the serial numbers go as one list in one wrapped call, not as
        /// repeated DeleteHardToken calls, so the helper handles the batch as a single unit.
        /// </summary>
        public void DeleteHardTokens_Multiaction(List<string> hardTokenSerialNumbers)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteHardTokens_Multiaction(hardTokenSerialNumbers));
        }

        /// <summary>
        /// The serial number, realm and username are forwarded together in one call. This class
        /// does not check that the token or user exists before the call.
        /// </summary>
        public void AssignHardToken(string hardTokenSerialNumber, UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).AssignHardToken(hardTokenSerialNumber, realm, username));
        }

        public void RevokeHardTokenFromUser(UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).RevokeHardTokenFromUser(realm, username));
        }

        /// <summary>
        /// The UsernameWithRealm list is forwarded as the same object in a single wrapped call, as
        /// with the other Multiaction members.
        /// </summary>
        public void RevokeHardTokenFromUser_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).RevokeHardTokenFromUser_Multiaction(usersWithRealm));
        }

        public void RevokeHardToken(string hardTokenSerialNumber)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).RevokeHardToken(hardTokenSerialNumber));
        }

        public void RevokeHardToken_Multiaction(List<string> hardTokenSerialNumbers)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).RevokeHardToken_Multiaction(hardTokenSerialNumbers));
        }

        /// <summary>
        /// firstOtp and secondOtp are forwarded in the order given. Both are strings, so swapping
        /// them at a call site would still compile.
        /// </summary>
        public void ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).ResynchronizeHardToken(hardTokenSerialNumber, firstOtp, secondOtp));
        }

        /// <summary>
        /// The PSKC contents and its password are forwarded unchanged, and the
        /// HardTokenImportResult the helper yields is returned as is.
        /// </summary>
        public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents, string pskcPassword)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).ImportHardTokensFromPskc(pskcContents, pskcPassword));
        }

        public List<string> GetAllNotificationTypes()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetAllNotificationTypes());
        }

        public CoreSettings GetCoreSettings()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetCoreSettings());
        }

        /// <summary>
        /// The settings object is passed whole, and no merging with the current settings happens in
        /// this wrapper.
        /// </summary>
        public void SetCoreSettings(CoreSettings settings)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetCoreSettings(settings));
        }

        public List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(string componentType)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetComponentTypeSettings(componentType));
        }

        /// <summary>
        /// componentType and the nullable listsLimit are forwarded as given; like
        /// GetUserStatistics, a null limit passes straight through.
        /// </summary>
        public List<ComponentTypeWithStatistics> GetComponentTypeStatistics(string componentType, int? listsLimit)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetComponentTypeStatistics(componentType, listsLimit));
        }

        public void SetComponentTypeSettings(List<ComponentTypeWithSettings> componentTypes)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetComponentTypeSettings(componentTypes));
        }

        public List<ComponentInfoWithSettings> GetComponentSettings(string componentType)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetComponentSettings(componentType));
        }

        /// <summary>
        /// componentType travels beside the list rather than inside it, and both go through
        /// unchanged.
        /// </summary>
        public void SetComponentSettings(string componentType, List<ComponentWithSettings> components)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetComponentSettings(componentType, components));
        }

        public void UnregisterComponentByKey(string componentType, string key)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UnregisterComponentByKey(componentType, key));
        }

        /// <summary>
        /// The keys list goes in one wrapped call with its componentType, rather than as repeated
        /// UnregisterComponentByKey calls.
        /// </summary>
        public void UnregisterComponentByKeys_Multiaction(string componentType, List<string> keys)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UnregisterComponentByKeys_Multiaction(componentType, keys));
        }

        public IList<string> GetAllOrigins()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetAllOrigins());
        }

        public IList<OriginInfo> GetAllOriginsWithInfo()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetAllOriginsWithInfo());
        }

        /// <summary>
        /// The plain and Component credential getters call separate service members. This wrapper
        /// does not merge or filter their results.
        /// </summary>
        public List<ApiConsumerSettingsPublic> GetApiCredentials()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetApiCredentials());
        }

        public ApiConsumerSettingsPublic GetApiCredentialsByUsername(string username)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetApiCredentialsByUsername(username));
        }

        public List<ApiConsumerSettingsPublic> GetComponentApiCredentials()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetComponentApiCredentials());
        }

        public ApiConsumerSettingsPublic GetComponentApiCredentialsByUsername(string username)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetComponentApiCredentialsByUsername(username));
        }

        /// <summary>
        /// updateParams is forwarded as the same object, and the returned ApiConsumerSettingsPublic
        /// is the service's own, passed back unchanged.
        /// </summary>
        public ApiConsumerSettingsPublic UpdateApiCredentials(string username, ApiConsumerSettingsUpdate updateParams)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).UpdateApiCredentials(username, updateParams));
        }

        public ApiConsumerSettingsPublic CreateApiCredentials(string credentialsName, bool enableAuthApi, bool enableManagementApi)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateApiCredentials(credentialsName, enableAuthApi, enableManagementApi));
        }

        public void DeleteApiCredentials(string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteApiCredentials(username));
        }

        public void DeleteApiCredentials_Multiaction(List<string> usersNames)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteApiCredentials_Multiaction(usersNames));
        }

        /// <summary>
        /// deleteComponents is forwarded as given in both the single and batch forms. The batch
        /// form applies one flag to the whole list.
        /// </summary>
        public void DeleteComponentApiCredentials(string username, bool deleteComponents)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteComponentApiCredentials(username, deleteComponents));
        }

        public void DeleteComponentApiCredentials_Multiaction(List<string> usernames, bool deleteComponents)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteComponentApiCredentials_Multiaction(usernames, deleteComponents));
        }

        /// <summary>
        /// Each radius client member carries componentKey and passes it unchanged with every call.
        /// The wrapper keeps no default key of its own.
        /// </summary>
        public RadiusClientSettings CreateRadiusClient(RadiusClientSettings client, string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateRadiusClient(client, componentKey));
        }

        public List<RadiusClientSettings> GetRadiusClients(string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetRadiusClients(componentKey));
        }

        public void DeleteRadiusClient(string id, string componentKey)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteRadiusClient(id, componentKey));
        }

        public void UpdateRadiusClient(RadiusClientSettings client, string componentKey)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UpdateRadiusClient(client, componentKey));
        }

        public RadiusClientSettings GetRadiusClientById(string id, string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetRadiusClientById(id, componentKey));
        }

        /// <summary>
        /// These have the same shape as the radius client members: create and get-by-id return the
        /// service's object, while update and delete return nothing.
        /// </summary>
        public IdentityProviderConfiguration CreateIdentityProviderConfiguration(IdentityProviderConfiguration configuration, string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateIdentityProviderConfiguration(configuration, componentKey));
        }

        public List<IdentityProviderConfiguration> GetIdentityProviderConfigurations(string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetIdentityProviderConfigurations(componentKey));
        }

        public void DeleteIdentityProviderConfiguration(string id, string componentKey)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteIdentityProviderConfiguration(id, componentKey));
        }

        public void UpdateIdentityProviderConfiguration(IdentityProviderConfiguration configuration, string componentKey)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UpdateIdentityProviderConfiguration(configuration, componentKey));
        }

        public IdentityProviderConfiguration GetIdentityProviderConfigurationById(string id, string componentKey)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetIdentityProviderConfigurationById(id, componentKey));
        }

        public List<Server> GetServers()
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetServers());
        }

        /// <summary>
        /// The server name is forwarded as given, and a failure surfaces as whatever the helper
        /// lets through.
        /// </summary>
        public void DeleteServer(string name)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteServer(name));
        }

        public UserProfile GetUserProfile(UserRealm realm, string username)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetUserProfile(realm, username));
        }

        public string Provision(UserRealm realm, string username)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).Provision(realm, username));
        }

        /// <summary>
        /// The three QR options are optional in type: qrImageFormat may be null, and qrOneBitPixel
        /// and qrSize are nullable. All reach the service as given, with no defaults filled in
        /// here.
        /// </summary>
        public ProvisioningLinkQR ProvisionWithQR(UserRealm realm, string username, string qrImageFormat, bool? qrOneBitPixel, int? qrSize)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).ProvisionWithQR(realm, username, qrImageFormat, qrOneBitPixel, qrSize));
        }

        public void Deprovision(UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).Deprovision(realm, username));
        }

        /// <summary>
        /// The batch form sends the list in one wrapped call, not as repeated Deprovision calls.
        /// </summary>
        public void Deprovision_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).Deprovision_Multiaction(usersWithRealm));
        }

        public void SetAuthenticationTypes(UserRealm realm, string username, AuthenticationTypes_Optional authenticationTypes)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetAuthenticationTypes(realm, username, authenticationTypes));
        }

        /// <summary>
        /// One AuthenticationTypes_Optional value is applied to the whole list in a single call,
        /// passed as the same object the caller gave.
        /// </summary>
        public void SetAuthenticationTypes_Multiaction(List<UsernameWithRealm> usersWithRealm, AuthenticationTypes_Optional authenticationTypes)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetAuthenticationTypes_Multiaction(usersWithRealm, authenticationTypes));
        }

        public void SetUserProfileParams(UserRealm realm, string username, ProfileParams profileParams)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetUserProfileParams(realm, username, profileParams));
        }

        public void SetUserProfileParams_Multiaction(List<UsernameWithRealm> usersWithRealm, ProfileParams profileParams)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).SetUserProfileParams_Multiaction(usersWithRealm, profileParams));
        }

        public void UnlockUser(UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UnlockUser(realm, username));
        }

        public void UnlockUsers_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).UnlockUsers_Multiaction(usersWithRealm));
        }

        /// <summary>
        /// categoryFilter and structurePath are forwarded unchanged. The list returned is the
        /// helper's result, with no paging or filtering here.
        /// </summary>
        public List<UserProfile> GetUserList(UserRealm realm, string categoryFilter, string structurePath)
        {
            return WithAllTheHelpICanGet(() => (Service as IApiService_Management).GetUserList(realm, categoryFilter, structurePath));
        }

        /// <summary>
        /// The four detail arguments are strings forwarded positionally, so at the call site they
        /// must appear exactly in the order username, phone, email, displayname.
        /// </summary>
        public void CreateUser(UserRealm realm, string username, string phone, string email, string displayname)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateUser(realm, username, phone, email, displayname));
        }

        /// <summary>
        /// The argument order differs from CreateUser because password sits between phone and
        /// email. Since all are strings, a wrong order still compiles, and the wrapper forwards
        /// them in the order received.
        /// </summary>
        public void CreateWebConsoleUser(string username, string phone, string password, string email, string displayname)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateWebConsoleUser(username, phone, password, email, displayname));
        }

        /// <summary>
        /// Takes an already hashed password and its salt, both last, instead of a plain password.
        /// The wrapper forwards them without hashing or checking.
        /// </summary>
        public void CreateWebConsoleUserWithSalt(string username, string phone, string email, string displayname, string passwordHashed, string passwordSalt)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).CreateWebConsoleUserWithSalt(username, phone, email, displayname, passwordHashed, passwordSalt));
        }

        public void DeleteUser(UserRealm realm, string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteUser(realm, username));
        }

        /// <summary>
        /// The batch delete is one wrapped call over the whole list, not a loop over DeleteUser.
        /// </summary>
        public void DeleteUsers_Multiaction(List<UsernameWithRealm> usersWithRealm)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteUsers_Multiaction(usersWithRealm));
        }

        public void DeleteWebConsoleUser(string username)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteWebConsoleUser(username));
        }

        /// <summary>
        /// This is the last batch form: adminsNames goes as one list in one wrapped call, like the
        /// other Multiaction members.
        /// </summary>
        public void DeleteWebConsoleUsers_Multiaction(List<string> adminsNames)
        {
            WithAllTheHelpICanGet(() => (Service as IApiService_Management).DeleteWebConsoleUsers_Multiaction(adminsNames));
        }
    }
}
