using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using SwaggerWcf.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Core.Licensing.Interfaces;

namespace WELVALIA.Services.Interfaces.Api
{
    /// <summary>
    /// Api endpoint for administration of Authentication server.
    /// </summary>
    [ServiceContract]
    [SwaggerWcf("/manage/v2")]
    public interface IApiService_Management : IRetryableService
    {
        /// <summary>
        /// Send events 
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfHidden]
        void SendEvent(StatsEventData eventData);

        #region Subscription

        /// <summary>
        /// Activate the Authentication server machine with the given subscription
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [Obsolete("Use Activate_* methods instead.")]
        [SwaggerWcfPath(description: "Now obsolete. Use Activate_* methods instead. Was used in previous versions to activate this ALRILIX installation using a subscription user name and password.")]
        void Activate(
            [Description("Subscription user name.")] string username, 
            [Description("Subscription password.")] string password);

        /// <summary> 
        /// Get state of subscription
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [Obsolete("Use GetLicenseStateDetail2 method instead.")]
        [SwaggerWcfPath(description: "Now obsolete. Use GetLicenseStateDetail2 method instead. Was used in previous versions to get state of subscription.")]
        LicenseState GetLicenseStateDetail(
            [Description("Recalculate and re-download data. Otherwise, it can return outdated information.")] bool forceUpdate);

        /// <summary> 
        /// Get state of subscription
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets state of subscription.")]
        LicenseState2 GetLicenseStateDetail2(
            [Description("Recalculate and re-download data. Otherwise, it can return outdated information.")] bool forceUpdate);

        /// <summary>
        /// Activates this ALRILIX installation using an activation key.
        /// </summary>
        /// <param name="licenseKey">Activation key.</param>
        /// <param name="regAttributes">Registration attributes needed to activate the Activation key, or null if none are needed.</param>
        /// <param name="fresh">Attempt a fresh activation instad of reactivation in case of problems with reactivation.</param>
        /// <returns>Object with information about activation key validity and other helpful information.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Activates this ALRILIX installation using an activation key.",
            extendedDescription: "If RegistrationNeeded is returned, fill the required RegistrationAttributes and call Activate_LicenseKey with the attributes again.")]
        ActivateResponse Activate_LicenseKey(
            [Description("Activation key.")] string licenseKey,
            [Description("Registration attributes needed to activate the Activation key, or null if none are needed.")] Dictionary<string, string> regAttributes,
            [Description("Attempt a fresh activation instad of reactivation in case of problems with reactivation.")] bool fresh);

        /// <summary>
        /// Starts activation of this ALRILIX installation using a Business Account credentials.
        /// </summary>
        /// <param name="email">Business Account email.</param>
        /// <param name="password">Business Account password.</param>
        /// <returns>Object containing a PHASE_ONE response with a list of subscription pools.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Starts activation of this ALRILIX installation using a Business Account credentials.",
            extendedDescription: "List of subscription pools available in the Business Account is returned and a selection needs to be provided to Activate_BusinessAccount_PhaseTwo to complete the activation.")]
        ActivateResponse Activate_BusinessAccount_PhaseOne(
            [Description("Business Account email.")] string email,
            [Description("Business Account password.")] string password);

        /// <summary>
        /// Finishes activation of this installation using a Business Account credentials.
        /// </summary>
        /// <param name="selectedLicensePool">Subscription pool that will be used for activation containing subscription(s) for users and optionally also for OTP SMS.</param>
        /// <param name="fresh">Attempt a fresh activation instad of reactivation in case of problems with reactivation.</param>
        /// <returns>Object containing a PHASE_TWO response with multiple licenses for users and optionally also one for OTP SMS.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Finishes activation of this ALRILIX installation using a Business Account credentials.",
            extendedDescription: "Subscription pool containing subscription(s) for users and optionally also for OTP SMS has to be selected from subscription pools obtained from Activate_BusinessAccount_PhaseOne.")]
        ActivateResponse Activate_BusinessAccount_PhaseTwo(
            [Description("Subscription pool that will be used for activation containing subscription(s) for users and optionally also for OTP SMS.")] string selectedLicensePool,
            [Description("Attempt a fresh activation instad of reactivation in case of problems with reactivation.")] bool fresh);

        /// <summary>
        /// Fully activates this ALRILIX installation using an e-mail offline activation file.
        /// </summary>
        /// <param name="offlineLicFileContents">Contents of the .lf file to use for activation.</param>
        /// <returns>Object containing activation status.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Activates this ALRILIX installation using an offline activation file.",
            extendedDescription: "Such ALRILIX installation is never intended to work in online environment.")]
        ActivateResponse Activate_Offline(
            [Description("Contents of the .lf file to use for activation.")] string offlineLicFileContents);

        /// <summary>
        /// Deactivates already activated ALRILIX installation.
        /// </summary>
        /// <returns>Status response.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deactivates this ALRILIX installation.",
            extendedDescription: "Sub resources are freed and a fresh activation is needed afterwards.")]
        DeactivateResponse Deactivate();

        /// <summary>
        /// Notifies server about ALRILIX installation upgrade, after this the current license installation can be also changed.
        /// </summary>
        /// <returns>Status response.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Notify about ALRILIX installation upgrade.",
            extendedDescription: "Upgrades the subscription of this ALRILIX installation with the current information (e.g. ALRILIX version).")]
        NotifyOnUpgradeResponse NotifyOnUpgrade();

        #endregion


        #region Miscellaneous

        /// <summary>
        /// Sends feedback to the SOLVEREN.
        /// </summary>
        /// <param name="text">Feedback message.</param>
        /// <param name="email">Sender e-mail. May be null.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sends a feedback message.",
            extendedDescription: "Sends a feedback message to the SOLVEREN. The product must be activated before.")]
        void SendFeedback(
            [Description("Feedback message. Required parameter.")] string text, 
            [Description("Sender's email address. Optional parameter.")] string email);

        #endregion


        #region Realm

        /// <summary>
        /// Gets user realms.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets user realms.",
            extendedDescription: "In AD mode, includes the realm corresponding to the default domain, too.")]
        IList<RealmInfo> GetRealms(
            [Description("Include count of users in the response. Can take longer.")] bool withUserCount,
            [Description("If specified, returns only realms from the specified category.")] string categoryFilter,
            [Description("If specified, returns only this realm.")] UserRealm realmFilter);

        /// <summary>
        /// Gets realm categories.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets categories of existing realms.",
            extendedDescription: "Realm category is used to distinguish realms in GUI. Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".")]
        IList<RealmCategoryInfo> GetRealmCategories();

        /// <summary>
        /// Creates a new realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates a new realm.",
            extendedDescription: "Specify the required realm parameters. After processing on the server, some additional parameters will be returned.")]
        UserRealm_WithInfo CreateRealm(
            [Description("Realm parameters.")] UserRealm_WithRegParams realm);

        /// <summary>
        /// Deletes a realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes a realm.",
            extendedDescription: "Note that a realm can still be automatically created during user authentication.")]
        void DeleteRealm(
            [Description("Realm parameters.")] UserRealm realm);

        /// <summary>
        /// Deletes all the empty realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Automatically deletes all empty realm.",
            extendedDescription: "Note that a realm can still be automatically created during user authentication.")]
        int DeleteEmptyRealms([Description("Category key.")] string categoryFilter);

        /// <summary>
        /// Imports users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Imports users to a realm.",
            extendedDescription: "Currently, import from CSV and LDF is supported.")]
        RealmImportUsersResult RealmImportUsers(string fileContents, 
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("Import options.")] RealmImportOptions options);

        /// <summary>
        /// Set realm settings
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets realm properties.",
            extendedDescription: "All the specified properties will be changed.")]
        void SetRealmSettings(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, RealmSettings settings);

        /// <summary>
        /// Creates new sync realm
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates a new synchronized realm.",
            extendedDescription: "Currently, automatic synchronization with Active Directory and LDAP servers is supported.")]
        CreateSyncRealmResult CreateRealmSync(RealmSyncParams syncParams);

        /// <summary>
        /// Get realm settings
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets synchronization options.",
            extendedDescription: "Returns current synchronization options set for the synchronized realm.")]
        GetSyncRealmResult GetRealmSync(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm);

        /// <summary>
        /// Set realm settings
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Changes synchronization options.",
            extendedDescription: "Specify new synchronization options for the realm.")]
        SetSyncRealmResult SetRealmSync(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, RealmSyncParams syncParams);

        #endregion


        #region Hard tokens

        /// <summary>
        /// Gets all hard tokens. Returns both assigned and unassigned tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets all hard tokens.",
            extendedDescription: "Gets all hard tokens which were imported (both currently assigned and unassigned).")]
        IList<HardToken> GetHardTokens();

        /// <summary>
        /// Gets available (unassigned) tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets available (unassigned) tokens.",
            extendedDescription: "Gets only hard tokens currently not assigned to a user.")]
        IList<HardToken> GetAvailableHardTokens();

        /// <summary>
        /// Deletes hard token.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes hard token.")]
        void DeleteHardToken(string hardTokenSerialNumber);

        /// <summary>
        /// Deletes hard tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes hard tokens. Maximum number is 100.")]
        void DeleteHardTokens_Multiaction(List<string> hardTokenSerialNumbers);

        /// <summary>
        /// Assign hard token to user
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Assigns hard token to a user.",
            extendedDescription: "Will fail if the user has already assigned some other hard token or if the hard token is already assigned to some other user (use RevokeHardTokenFromUser or RevokeHardToken first).")]
        void AssignHardToken(string hardTokenSerialNumber, 
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Revoke hard token from specified user
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Revokes hard token from the specified user.")]
        void RevokeHardTokenFromUser([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Revoke hard tokens from specified users
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Revokes hard tokens from the specified users. Maximum number is 100.")]
        void RevokeHardTokenFromUser_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Revoke hard token (no matter which user it is assigned to)
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Revokes the specified hard token from a user.")]
        void RevokeHardToken(string hardTokenSerialNumber);

        /// <summary>
        /// Revoke hard tokens from users (no matter if they are assigned or not).
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Revokes the specified hard tokens from users. Maximum number is 100.")]
        void RevokeHardToken_Multiaction(List<string> hardTokenSerialNumbers);

        /// <summary>
        /// Updates counter of the hard token.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Updates counter of the hard token.",
            extendedDescription: "Specify 2 consecutive OTPs generated with the hard token.")]
        void ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp);

        /// <summary>
        /// Imports hard tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Imports hard tokens.",
            extendedDescription: "Currently, only PSKC format is supported.")]
        HardTokenImportResult ImportHardTokensFromPskc(
            string pskcContents, 
            [Description("Needs to be specified only if the file is encrypted.")] string pskcPassword);

        #endregion


        #region ALRILIX components

        /// <summary>
        /// Gets all types of notification sent by an ALRILIX component (e.g. OTP phone call, OTP SMS, SMS activation).
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets all notification types.",
            extendedDescription: "Gets all possible notification types.")]
        List<String> GetAllNotificationTypes();

        /// <summary>
        /// Gets core settings
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets global settings.",
            extendedDescription: "Gets global settings of the Authentication server.")]
        CoreSettings GetCoreSettings();

        /// <summary>
        /// Sets core settings
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets global settings.",
            extendedDescription: "Sets global settings of the Authentication server. Specify only the settings which should be changed.")]
        void SetCoreSettings(CoreSettings settings);

        /// <summary>
        /// Gets component type settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets settings for a component type.")]
        List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\". If not specified, returns settings for all component types.")] string componentType);

        /// <summary>
        /// Gets component type statistics.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets statistics for a component type.")]
        List<ComponentTypeWithStatistics> GetComponentTypeStatistics(
            [Description("Type of the authentication component. For custom components, use \"custom\". If not specified, returns statistics for all component types.")] string componentType,
            [Description("Limit for the list of outdated components. If not specified, default value is 50.")] int? listsLimit);

        /// <summary>
        /// Sets component type settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Sets settings for a component type.",
            extendedDescription: "Multiple settings of multiple component types can be changed at once.")]
        void SetComponentTypeSettings(
            [Description("List of component types together with their settings. Specify only the component types and settings which should be changed.")] List<ComponentTypeWithSettings> componentTypes);

        /// <summary>
        /// Gets component settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets settings for components.",
            extendedDescription: "Returns settings for all instances of components of the specified type.")]
        List<ComponentInfoWithSettings> GetComponentSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\".")] string componentType);

        /// <summary>
        /// Sets settings for one or more components of specific type.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Sets settings for components.",
            extendedDescription: "Multiple settings of multiple components can be changed at once. Maximum number is 100.")]
        void SetComponentSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\".")] string componentType, 
            [Description("List of components together with their settings. Specify only the components and settings which should be changed. For identification of the component, only Key is necessary.")] List<ComponentWithSettings> components);

        /// <summary>
        /// Unregisters component.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Unregisters component instance.")]
        void UnregisterComponentByKey(
            [Description("Type of the authentication component. For custom components, use \"custom\".")] string componentType,
            [Description("Unique component key.")] string key);

        /// <summary>
        /// Unregisters component.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Unregisters component instance. Maximum number is 100.")]
        void UnregisterComponentByKeys_Multiaction(
            [Description("Type of the authentication component. For custom components, use \"custom\".")] string componentType,
            [Description("Unique component keys.")] List<string> keys);

        /// <summary>
        /// Gets all origins.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Get origins for all components.")]
        IList<string> GetAllOrigins();

        /// <summary>
        /// Gets all origins with additional information.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Get origins for all components.")]
        IList<OriginInfo> GetAllOriginsWithInfo();

        /// <summary>
        /// Get API credentials list.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets list of API credentials.",
            extendedDescription: "This includes only manually created API credentials. It does not include API credentials for invited computers.")]
        List<ApiConsumerSettingsPublic> GetApiCredentials();

        /// <summary>
        /// Get API credentials list.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets API credentials by user name.")]
        ApiConsumerSettingsPublic GetApiCredentialsByUsername(
            [Description("API credentials - user name (is unique).")] string username);

        /// <summary>
        /// Get API credentials list corresponding to components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets list of component API credentials.",
            extendedDescription: "This includes only API credentials created for invited computers.")]
        List<ApiConsumerSettingsPublic> GetComponentApiCredentials();

        /// <summary>
        /// Get API credentials list corresponding to components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets component API credentials by user name.")]
        ApiConsumerSettingsPublic GetComponentApiCredentialsByUsername(
            [Description("API credentials - user name (is unique).")] string username);

        /// <summary>
        /// Update API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Changes API credentials.",
            extendedDescription: "These parameters can be changed: Name, EnabledForAuthApi, EnabledForManagementApi. All these parameters must be always specified.")]
        ApiConsumerSettingsPublic UpdateApiCredentials(
            [Description("API credentials - user name (is unique).")] string username,
            [Description("New parameters. All values must be specified.")] ApiConsumerSettingsUpdate updateParams);

        /// <summary>
        /// Create new API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates new API credentials.",
            extendedDescription: "API user name and password will be automatically generated and returned.")]
        ApiConsumerSettingsPublic CreateApiCredentials(
            [Description("Display name of API credentials.")] string credentialsName, 
            [Description("If these credentials can be used to call the authentication API (/auth).")] bool enableAuthApi, 
            [Description("If these credentials can be used to call the management API (/manage).")] bool enableManagementApi);

        /// <summary>
        /// Deletes manually created API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes manually created API credentials.",
            extendedDescription: "Use DeleteComponentApiCredentials to delete credentials for invited computer.")]
        void DeleteApiCredentials(
            [Description("API credentials - user name (is unique).")] string username);

        /// <summary>
        /// Deletes manually created API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes manually created API credentials.",
            extendedDescription: "Use DeleteComponentApiCredentials to delete credentials for invited computer. Maximum number is 100.")]
        void DeleteApiCredentials_Multiaction(
            [Description("API credentials - List of user names (are unique).")] List<string> usersNames);

        /// <summary>
        /// Deletes API credentials for invited computer.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes API credentials for invited computer.")]
        void DeleteComponentApiCredentials(
            [Description("API credentials - user name (is unique).")] string username, 
            [Description("Whether to delete components which use these credentials, too.")] bool deleteComponents);

        /// <summary>
        /// Deletes API credentials for invited computer.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes API credentials for invited computer. Maximum number is 100.")]
        void DeleteComponentApiCredentials_Multiaction(
            [Description("API credentials - List of user names (are unique).")] List<string> usernames, 
            [Description("Whether to delete components which use these credentials, too.")] bool deleteComponents);

        #endregion


        #region RADIUS

        /// <summary>
        /// Creates a RADIUS client definition.
        /// </summary>
        /// <param name="client">RADIUS client settings. If null, an empty (default) RADIUS client will be created.</param>
        /// <param name="componentKey">Component key of the RADIUS server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates a RADIUS client definition.",
            extendedDescription: "RADIUS client definition specifies a possibility to connect to a RADIUS server component.")]
        RadiusClientSettings CreateRadiusClient(
            [Description("RADIUS client settings. if this parameter is null, an empty (default) RADIUS client will be created.")] RadiusClientSettings client,
            [Description("Component key of the RADIUS server component.")] string componentKey);

        /// <summary>
        /// Gets defined RADIUS clients.
        /// </summary>
        /// <param name="componentKey">Component key of the RADIUS server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets defined RADIUS clients.",
            extendedDescription: "Gets defined RADIUS clients for the specified RADIUS server component.")]
        List<RadiusClientSettings> GetRadiusClients(
            [Description("Component key of the RADIUS server component.")] string componentKey);

        /// <summary>
        /// Deletes RADIUS client definition.
        /// </summary>
        /// <param name="componentKey">Component key of the RADIUS server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes RADIUS client definition.")]
        void DeleteRadiusClient(
            [Description("Unique RADIUS client ID.")] string id,
            [Description("Component key of the RADIUS server component.")] string componentKey);

        /// <summary>
        /// Updates RADIUS client definition.
        /// </summary>
        /// <param name="componentKey">Component key of the RADIUS server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Updates RADIUS client definition.",
            extendedDescription: "All settings have to be specified. Use GetRadiusClientById to obtain them.")]
        void UpdateRadiusClient(RadiusClientSettings client,
            [Description("Component key of the RADIUS server component.")] string componentKey);

        /// <summary>
        /// Gets single RADIUS client definition.
        /// </summary>
        /// <param name="componentKey">Component key of the RADIUS server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets single RADIUS client definition.")]
        RadiusClientSettings GetRadiusClientById(
            [Description("Unique RADIUS client ID.")] string id,
            [Description("Component key of the RADIUS server component.")] string componentKey);

        #endregion



        #region Identity providers

        /// <summary>
        /// Creates an Identity Provider configuration.
        /// </summary>
        /// <param name="configuration">Identity Provider configuration settings.</param>
        /// <param name="componentKey">Component key of the Identity Provider server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates an Identity Provider configuration.",
            extendedDescription: "Identity Provider configuration defines a specific protection of single original Identity Provider.")]
        IdentityProviderConfiguration CreateIdentityProviderConfiguration(
            [Description("Identity Provider configuration settings.")] IdentityProviderConfiguration configuration,
            [Description("Component key of the Identity Provider server component.")] string componentKey);

        /// <summary>
        /// Gets defined Identity Provider configurations.
        /// </summary>
        /// <param name="componentKey">Component key of the Identity Provider server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets defined Identity Provider configurations.",
            extendedDescription: "Gets defined Identity Provider configurations for the specified Identity Provider server component.")]
        List<IdentityProviderConfiguration> GetIdentityProviderConfigurations(
            [Description("Component key of the Identity Provider server component.")] string componentKey);

        /// <summary>
        /// Deletes Identity Provider configuration.
        /// </summary>
        /// <param name="componentKey">Component key of the Identity Provider server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes Identity Provider configuration.")]
        void DeleteIdentityProviderConfiguration(
            [Description("Unique Identity Provider configuration ID.")] string id,
            [Description("Component key of the Identity Provider server component.")] string componentKey);

        /// <summary>
        /// Updates Identity Provider configuration definition.
        /// </summary>
        /// <param name="componentKey">Component key of the Identity Provider server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Updates Identity Provider configuration definition.",
            extendedDescription: "All settings have to be specified. Use GetIdentityProviderConfigurationById to obtain them.")]
        void UpdateIdentityProviderConfiguration(IdentityProviderConfiguration configuration,
            [Description("Component key of the Identity Provider server component.")] string componentKey);

        /// <summary>
        /// Gets single Identity Provider configuration definition.
        /// </summary>
        /// <param name="componentKey">Component key of the Identity Provider server component.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets single Identity Provider configuration definition.")]
        IdentityProviderConfiguration GetIdentityProviderConfigurationById(
            [Description("Unique Identity Provider configuration ID.")] string id,
            [Description("Component key of the Identity Provider server component.")] string componentKey);

        #endregion



        #region Servers

        /// <summary>
        /// Gets list of Authentication servers, including unavailable ones.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets list of Authentication servers.",
            extendedDescription: "In AD mode, more servers can be returned (according to ALRILIX DNS records). Unavailable servers are returned, too.")]
        List<Server> GetServers();

        /// <summary>
        /// Deletes server.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes Authentication server entry.",
            extendedDescription: "If the server still runs, it will register again automatically.")]
        void DeleteServer(string name);

        #endregion


        #region Users

        #region Provisioning, Deprovisioning, 2FA management

        /// <summary>
        /// Gets information about the user.
        /// </summary>
        /// <param name="username">Username to get info about.</param>
        /// <returns>User information.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets information about the user.",
            extendedDescription: "Contains information about the user, their 2FA settings and 2FA state.")]
        UserProfile GetUserProfile(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Provision specified user
        /// </summary>
        /// <param name="realm">User's realm.</param>
        /// <param name="username">Username.</param>
        /// <returns>Mobile application install link.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sends mobile application to the user.",
            extendedDescription: "Returns mobile application installation link.")]
        string Provision(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Provision specified user
        /// </summary>
        /// <param name="realm">User's realm.</param>
        /// <param name="username">Username.</param>
        /// <returns>Mobile application install link.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sends mobile application to the user.",
            extendedDescription: "Returns mobile application installation link with base64 provisioning QR img.")]
        ProvisioningLinkQR ProvisionWithQR(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username, 
            [Description("Image format to be used (Png / Bmp) to save QR code")] string qrImageFormat,
            [Description("If true, one bit of color per pixel will be used (B/W)")] bool? qrOneBitPixel, 
            [Description("QR code size in pixels")] int? qrSize);

        /// <summary>
        /// Deprovision specified user
        /// </summary>
        /// <param name="realm">User's realm.</param>
        /// <param name="username">Username.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deprovisions the user.",
            extendedDescription: "Disables all authentication types and removes all authentication data (including secrets) for the user. Does not revoke hard token.")]
        void Deprovision(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Deprovision specified users
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deprovisions users.",
            extendedDescription: "Disables all authentication types and removes all authentication data (including secrets) for the users. Does not revoke hard token. Maximum number is 100.")]
        void Deprovision_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Set authentication types of the user
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets 2FA types for the user.",
            extendedDescription: "Send only values which have to be changed.")]
        void SetAuthenticationTypes(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, [Description("For domain users, use samAccountName.")] string username, AuthenticationTypes_Optional authenticationTypes);

        /// <summary>
        /// Set authentication types of the users
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets 2FA types for the users.",
            extendedDescription: "Send only values which have to be changed. Maximum number is 100.")]
        void SetAuthenticationTypes_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm, 
            AuthenticationTypes_Optional authenticationTypes);

        /// <summary>
        /// Set user profile params
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets user profile properties.",
            extendedDescription: "Specify only the settings in profileParams which should be changed.")]
        void SetUserProfileParams(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username,
            ProfileParams profileParams);

        /// <summary>
        /// Set user profile params
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets users profile properties.",
            extendedDescription: "Specify only the settings in profileParams which should be changed. Maximum number is 100.")]
        void SetUserProfileParams_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm,
            ProfileParams profileParams);

        /// <summary>
        /// Unlock specified user's 2FA.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Unlocks user if 2FA logins were locked.",
            extendedDescription: "2FA logins are locked automatically when there are too many failed attempts.")]
        void UnlockUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Unlock specified users' 2FA.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Unlocks users if 2FA logins were locked.",
            extendedDescription: "2FA logins are locked automatically when there are too many failed attempts. Maximum number is 100.")]
        void UnlockUsers_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm);

        #endregion


        #region CRUD operations

        /// <summary>
        /// Gets Authentication server user list.
        /// </summary>
        /// <returns>User lists.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets list of users.",
            extendedDescription: "Optionally specify realm, realm category or structure path.")]
        List<UserProfile> GetUserList(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("Realm category.")] string categoryFilter,
            [Description("Structure path")] string structurePath);

        /// <summary>
        /// Create user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates user in the specified realm.",
            extendedDescription: "Users can be created only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX).")]
        void CreateUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username, 
            [Description("User's phone number. Is used to send provisioning and OTP messages.")] string phone, 
            [Description("User's email. Can be used to send provisioning and OTP messages.")] string email, 
            [Description("User's display name. Displayed in user list, can be edited.")] string displayname);

        /// <summary>
        /// Create user web console.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates Web console administrator.",
            extendedDescription: "Web console administrators can log in to Web Console to perform ALRILIX administration. These accounts can be protected by 2FA, too.")]
        void CreateWebConsoleUser(
            string username, 
            [Description("User's phone number. Is used to send provisioning and OTP messages.")] string phone, 
            string password, 
            [Description("User's email. Can be used to send provisioning and OTP messages.")] string email,
            [Description("User's display name. Displayed in user list, can be edited.")] string displayname);

        /// <summary>
        /// Create user web console with already hashed password (not to be documented).
        /// </summary>
        void CreateWebConsoleUserWithSalt(string username, string phone, string email, string displayname, string passwordHashed, string passwordSalt);

        /// <summary>
        /// Delete user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes the specified user.",
            extendedDescription: "Users can be deleted only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX).")]
        void DeleteUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Delete users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes the specified users.",
            extendedDescription: "Users can be deleted only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX). Maximum number is 100.")]
        void DeleteUsers_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Delete user web console.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes Web console administrator.")]
        void DeleteWebConsoleUser(string username);

        /// <summary>
        /// Delete users web console.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Deletes Web console administrators. Maximum number is 100.")]
        void DeleteWebConsoleUsers_Multiaction(List<string> adminsNames);

        /// <summary>
        /// Delete user web console.
        /// </summary>
        void DeleteWebConsoleUserInternal(string username);

        /// <summary>
        /// Change user web console.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Changes Web console administrator password.")]
        void ChangeWebConsoleUserPassword(string username, string currentPassword, string newPassword);

        #endregion


        /// <summary>
        /// Ensure all Users of a Realm and the Realm itself are available.
        /// This will create the Realm and the User if they do not exist.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Automatically registers users.",
            extendedDescription: "Creates the realm and user if they do not exist. Can be used for auto-registration on first login.")]
        void AutoRegisterUser([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm_WithAutoRegParams realm, [Description("For domain users, use samAccountName.")] string username);

        /// <summary>
        /// Get statistics for all users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets total statistics about all existing users.")]
        UserStatistics GetUserStatistics([Description("Limit for the lists of users. If not specified, default value is 50.")]int? listsLimit);
        

        #region MRKs

        /// <summary>
        /// Gets MRK (Master recovery key) of the user.
        /// </summary>
        /// <param name="realm">User's realm.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets master recovery key for the user.",
            extendedDescription: "If the user has 2FA enabled, the master recovery key can be used once to log in instead of any other authentication type. The MRK will be usable only from one component instance - specified by componentKey and componentType.")]
        Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username,
			string componentKey, 
            string componentType);

        #endregion


        #endregion



        #region Product version

        /// <summary>
        /// Obtains the latest version info - product file.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets state of Authentication servers version.",
            extendedDescription: "Obtains information about the latest version and if the current Authentication servers are up to date. Considers the highest version of all the installed and reachable servers (according to DNS records).")]
        ProductVersionState GetProductVersionState();

        #endregion

        #region Customization

        /// <summary>
        /// Gets possible mobile number properties.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [Obsolete("Use GetPropertiesForCustomizableFields instead.")]
        [SwaggerWcfPath(description: "Now obsolete. Use GetPropertiesForCustomizableFields instead. Gets possible properties for obtaining mobile numbers.",
            extendedDescription: "Gets properties from which MobileNumberAttribute (SetCoreSettings) can be selected.")]
        IList<SchemaProperty> GetMobileNumberProperties(
            [Description("Get only the most probably usable properties.")] bool preferred);

        /// <summary>
        /// Gets possible properties from which specified field can be selected.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets possible properties for mobileNumber / email / displayName.",
            extendedDescription: "Gets properties from which customizable fields (SetCoreSettings) can be selected.")]
        IList<SchemaProperty> GetPropertiesForCustomizableFields(
            [Description("Get only the most probably usable properties for specified field type.")] bool preferred,
            [Description("Specifies field type. Possible values: 0 - mobile number, 1 - email, 2 - display name")] CustomizableFieldTypes fieldType);

        /// <summary>
        /// Gets user groups.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets user groups.",
            extendedDescription: "Gets groups from which AllowedVpnGroup (UpdateRadiusClient) can be selected.")]
        IList<Group> GetGroups();

        /// <summary>
        /// Gets usable properties of user object.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets user properties.",
            extendedDescription: "Gets properties usable in the DeliverySettings command lines (SetCoreSettings).")]
        IList<SchemaProperty> GetUserProperties();

        #endregion

        #region Functions

        /// <summary>
        /// Invalidate information cache for the specified user.   
        /// </summary>
        /// <param name="realm">User's realm.</param>
        /// <param name="username">Username.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Invalidates cache for the user.",
            extendedDescription: "For Active Directory, user profiles are cached on the Authentication server. Use this to be able to obtain current data in GetUserProfile.")]
        void InvalidateCachedUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username);

        #endregion

        #region Invitation

        /// <summary>
        /// Creates a new installation invitation.
        /// </summary>
        /// <param name="name">Invitation name.</param>
        /// <param name="expires">Expiration time.</param>
        /// <param name="maxUsages">Max / count remaining usages. A single invitation can be used multiple times.</param>
        /// <returns>Created invitation.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Creates a new invitation for components.",
            extendedDescription: "Components can call VerifyInvitation to obtain API credentials and be listed in the invited computers list. Invitation code will be generated automatically.")]
        Invitation CreateInvitation(
            [Description("Invitation display name.")] string name,
            [Description("Expiration time.")] DateTime expires,
            [Description("How many times the invitation can be used. The same invitation can be used for multiple components.")] uint maxUsages);

        /// <summary>
        /// Gets all invitations, including expired invitations.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets all invitations.",
            extendedDescription: "Returns invitations including invalid (e.g. expired) ones.")]
        List<Invitation> GetInvitations();

        /// <summary>
        /// Cancels (destroys) an invitation.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Manually cancel an invitation.")]
        void CancelInvitation([Description("Invitation display name.")] string name);

        /// <summary>
        /// Cancels (destroys) an invitation.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Manually cancel an invitations. Maximum number is 100.")]
        void CancelInvitations_Multiaction([Description("Invitation display name.")] List<string> names);

        #endregion

        #region External access

        /// <summary>
        /// Gets information about Authentication server related to its reachability (eg. for components).
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets information about Authentication server usable by components.")]
        CoreServerInfo GetCoreServerInfo();

        /// <summary>
        /// Sets external access settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sets settings related to external access.",
            extendedDescription: "If url is provided and thumbprint is not provided, the settings are not saved (only the certificate info from the url is returned).")]
        CoreServerInfo SetExternalAccessSettings(
            [Description("URL for external access.")] string url, 
            [Description("Thumbprint of proxy certificate.")] string thumbprint,
            [Description("Whether to still use internal addresses in the invitation.")] bool noIncludeInternal);

        /// <summary>
        /// Gets information about Authentication server.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets general information about Authentication server.")]
        CoreInfo GetCoreInfo();

        #endregion


        #region Reports

        /// <summary>
        /// Gets report event filter options.
        /// </summary>
        /// <returns>Report filter option.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets report event filter options.")]
        ReportFilterOptions GetReportFilterOptions();

        /// <summary>
        /// Gets events report.
        /// </summary>
        /// <param name="filter">Filter criteria.</param>
        /// <param name="firstRowIndex">First row index (paging)</param>
        /// <param name="lastRowIndex">Last row index (paging)</param>
        /// <returns>Event report response.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets events report.",
            extendedDescription: "Get events report response based on the specified filter.")]
        ReportEventUiDataResponse GetEventReport(ReportFilter filter, int firstRowIndex, int lastRowIndex);

        /// <summary>
        /// Gets events report graph.
        /// </summary>
        /// <param name="filter">Filter criteria.</param>
        /// <param name="timeDataLimit">Maximum number of records per event type in the time graph.</param>
        /// <param name="timeLabelLimit">Maximum number of event types in time graph.</param>
        /// <param name="pieLabelLimit">Maximum number of event types in pie graph. All the other event types are returned as 'Others'.</param>
        /// <returns>Event report response graph.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Gets events report.",
            extendedDescription: "Get events report graph based on the specified filter.")]
        ReportGraphDataResponse GetEventReportGraph(ReportFilter filter, 
            [Description("Maximum number of records per event type in the time graph.")] int timeDataLimit,
            [Description("Maximum number of event types in time graph.")] int timeLabelLimit, 
            [Description("Maximum number of event types in pie graph. All the other event types are returned as 'Others'.")] int pieLabelLimit);

        /// <summary>
        /// Generates event report export.
        /// </summary>
        /// <returns>Generated file (information object), use stream methods to acquire the file.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(description: "Export report.",
            extendedDescription: "Get events report response based on the specified filter exported in specified file format. Use DownloadExportedReport to download generated file.")]
        string GenerateEventReportExport(ReportFilter filter, 
            [Description("Supported file formats: csv")] string format, 
            [Description("The difference in minutes between the time on the local computer and Universal Coordinated Time (UTC).")] int? timezoneOffset);

        /// <summary>
        /// Checks connection to ElasticSearch with specified url and auth.
        /// </summary>
        /// <param name="address">URL for ElasticSearch.</param>
        /// <param name="username">Username for ElasticSearch basic auth to check.</param>
        /// <param name="password">Password for ElasticSearch basic auth to check.</param>
        /// <param name="certificateHash">Hash of the ElasticSearch certificate to check.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfHidden]
        bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash);
        #endregion


        #region Web services

        /// <summary>
        /// Obtains all the registration options that will be given to the FIDO authenticator along with the request to Register.
        /// </summary>
        /// <param name="realm">Realm.</param>
        /// <param name="username">Username.</param>
        /// <param name="displayName">Name to be shown for the credential if registration successfull.</param>
        /// <returns>Attestation options.</returns>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.")]
        string MakeCredentialOptions(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username, [Description("Human readable name for the user account.")] string displayName);

        /// <summary>
        /// Registeres FIDO credential with user account.
        /// </summary>
        /// <param name="realm">Realm.</param>
        /// <param name="username">Username.</param>
        /// <param name="attestationResponse">Response from the FIDO authenticator.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Registers FIDO credential.")]
        void MakeCredential([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Registration response from the FIDO authenticator.")] string attestationResponse);
        #endregion


        #region Data export

        /// <summary>
        /// Exports all data.
        /// </summary>
        /// <param name="settings">Export settings.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Exports all data.",
            extendedDescription: "Exports all data (users, settings) to a separate storage.")]
        void ExportData(
            [Description("Export settings.")] DataExportSettings settings);

        /// <summary>
        /// Gets state of data export.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Gets state of data export.",
            extendedDescription: "Gets state of current or last data export. Returns null if no export was issued yet.")]
        DataExportState GetDataExportState();
        #endregion

        /// <summary>
        /// Sends test email.
        /// </summary>
        /// <param name="smtp">SMTP server address.</param>
        /// <param name="port">SMTP server port.</param>
        /// <param name="login">Login to SMTP server.</param>
        /// <param name="password">Password for SMTP server.</param>
        /// <param name="senderEmail">Sender email address.</param>
        /// <param name="sslTls">SMTP server security.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Sends a test email.",
            extendedDescription: "Use to test SMTP settings.")]
        void SendTestEmail(
            [Description("SMTP server address.")] string smtp,
            [Description("SMTP server port.")] int port,
            [Description("Login to SMTP server.")] string login,
            [Description("Password for specified login.")] string password,
            [Description("Sender address.")] string senderEmail,
            [Description("SSL/TLS mode of the SMTP server. 0 - none, 1 - auto, 2 - SSL on connect, 3 - start TLS, 4 - start TLS when available ")] ApiDTOs.SmtpSecurity sslTls,
            [Description("Email address to send the test email to.")] string targetEmail);

        /// <summary>
        /// Validates the provided command.
        /// </summary>
        /// <param name="command">Command to validate.</param>
        /// <param name="messageType">Message type the command is used for.</param>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(description: "Validates the provided command.",
            extendedDescription: "Returns information about the parsed command.")]
        CommandInfo ValidateCommand(
            [Description("Command to validate.")] string command,
            [Description("Type of message the command is used for. Possible values: 1 - provisioning, 2 - sending OTP.")] MessageType messageType);

    }
}
