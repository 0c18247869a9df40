/*
 * Defines the management contract that the server exposes through WCF and documents for Swagger
 * under the /manage/v2 path; it carries no logic of its own. Each member marked as an operation
 * accepts POST with a wrapped request body, so each parameter travels as a named field of a single
 * request object. Such operations declare WelvaliaFault as their typed fault. Some calls must come
 * in order: Activate_BusinessAccount_PhaseOne returns the pools that
 * Activate_BusinessAccount_PhaseTwo needs, and Activate_LicenseKey is called again once the
 * registration attributes it asks for are filled in. The interface also inherits
 * IRetryableService.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using SwaggerWcf.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using WELVALIA.Core.Licensing.Interfaces;
using FaultContractAttribute = System.ServiceModel.FaultContractAttribute;

namespace WELVALIA.Services.Interfaces.Api
{
    /// <summary>
    /// Represents an Authentication servers API service for /manage. This Authentication server component is used by MMC and all the APIs.
    /// </summary>
    [ServiceContract]
    [SwaggerWcfAttribute("/manage/v2")]
    public interface IApiService_Management : IRetryableService
    {
        /// <summary>
        /// Sends event to statistics role service.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfHidden]
        void SendEvent(StatsEventData eventData);

        /// <summary>
        /// Now obsolete. Use Activate_* methods instead. Was used in previous versions to activate this ALRILIX installation using a subscription user name and password.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath("Now obsolete. Use Activate_* methods instead. Was used in previous versions to activate this ALRILIX installation using a subscription user name and password.")]
        [Obsolete("Use Activate_* methods instead.")]
        void Activate([Description("Subscription user name.")  ] string username, [Description("Subscription password.")  ] string password);

        /// <summary>
        /// Now obsolete. Use GetLicenseStateDetail2 method instead. Was used in previous versions to get state of subscription.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath("Now obsolete. Use GetLicenseStateDetail2 method instead. Was used in previous versions to get state of subscription.")]
        [Obsolete("Use GetLicenseStateDetail2 method instead.")]
        LicenseState GetLicenseStateDetail([Description("Recalculate and re-download data. Otherwise, it can return outdated information.")  ] bool forceUpdate);

        /// <summary>
        /// Gets state of subscription.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath("Gets state of subscription.")]
        LicenseState2 GetLicenseStateDetail2([Description("Recalculate and re-download data. Otherwise, it can return outdated information.")  ] bool forceUpdate);

        /// <summary>
        /// Activates this ALRILIX installation using an activation key.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Activates this ALRILIX installation using an activation key.",
            remarks: "If RegistrationNeeded is returned, fill the required RegistrationAttributes and call Activate_LicenseKey with the attributes again.")]
        ActivateResponse Activate_LicenseKey(
            [Description("Activation key.") ] string licenseKey,
            [Description("Registration attributes needed to activate the Activation key, or null if none are needed.") ] Dictionary<string, string> regAttributes,
            [Description("Attempt a fresh activation instad of reactivation in case of problems with reactivation.") ] bool fresh);

        /// <summary>
        /// Starts activation of this ALRILIX installation using a Business Account credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Starts activation of this ALRILIX installation using a Business Account credentials.",
            remarks: "List of subscription pools available in the Business Account is returned and a selection needs to be provided to Activate_BusinessAccount_PhaseTwo to complete the activation.")]
        ActivateResponse Activate_BusinessAccount_PhaseOne(
            [Description("Business Account email.") ] string email,
            [Description("Business Account password.") ] string password);

        /// <summary>
        /// Finishes activation of this ALRILIX installation using a Business Account credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Finishes activation of this ALRILIX installation using a Business Account credentials.",
            remarks: "Subscription pool containing subscription(s) for users and optionally also for OTP SMS has to be selected from subscription pools obtained from Activate_BusinessAccount_PhaseOne.")]
        ActivateResponse Activate_BusinessAccount_PhaseTwo(
            [Description("Subscription pool that will be used for activation containing subscription(s) for users and optionally also for OTP SMS.") ] string selectedLicensePool,
            [Description("Attempt a fresh activation instad of reactivation in case of problems with reactivation.") ] bool fresh);
        
        /// <summary>
        /// Activates this ALRILIX installation using an offline activation file.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Activates this ALRILIX installation using an offline activation file.",
            remarks: "Such ALRILIX installation is never intended to work in online environment.")]
        ActivateResponse Activate_Offline(
            [Description("Contents of the .lf file to use for activation.") ] string offlineLicFileContents);

        /// <summary>
        /// Deactivates this ALRILIX installation.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deactivates this ALRILIX installation.",
            remarks: "Sub resources are freed and a fresh activation is needed afterwards.")]
        DeactivateResponse Deactivate();

        /// <summary>
        /// Notify about ALRILIX installation upgrade.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Notify about ALRILIX installation upgrade.",
            remarks: "Upgrades the subscription of this ALRILIX installation with the current information (e.g. ALRILIX version).")]
        NotifyOnUpgradeResponse NotifyOnUpgrade();

        /// <summary>
        /// Sends a feedback message.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sends a feedback message.",
            remarks: "Sends a feedback message to the SOLVEREN. The product must be activated before.")]
        void SendFeedback(
            [Description("Feedback message. Required parameter.") ] string text,
            [Description("Sender's email address. Optional parameter.") ] string email);

        /// <summary>
        /// Gets user realms.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets user realms.",
            remarks: "In AD mode, includes the realm corresponding to the default domain, too.")]
        IList<RealmInfo> GetRealms(
            [Description("Include count of users in the response. Can take longer.") ] bool withUserCount = false,
            [Description("If specified, returns only realms from the specified category.") ] string categoryFilter = null,
            [Description("If specified, returns only this realm.") ] UserRealm realmFilter = null);

        /// <summary>
        /// Gets categories of existing realms.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets categories of existing realms.",
            remarks: "Realm category is used to distinguish realms in GUI. Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".")]
        IList<RealmCategoryInfo> GetRealmCategories();

        /// <summary>
        /// Creates a new realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates a new realm.",
            remarks: "Specify the required realm parameters. After processing on the server, some additional parameters will be returned.")]
        UserRealm_WithInfo CreateRealm(
            [Description("Realm parameters.") ] UserRealm_WithRegParams realm);

        /// <summary>
        /// Deletes a realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes a realm.",
            remarks: "Note that a realm can still be automatically created during user authentication.")]
        void DeleteRealm(
            [Description("Realm parameters.") ] UserRealm realm);

        /// <summary>
        /// Automatically deletes all empty realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Automatically deletes all empty realm.",
            remarks: "Note that a realm can still be automatically created during user authentication.")]
        int DeleteEmptyRealms(
            [Description("Category key.") ] string categoryFilter);

        /// <summary>
        /// Imports users to a realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Imports users to a realm.",
            remarks: "Currently, import from CSV and LDF is supported.")]
        RealmImportUsersResult RealmImportUsers(
            string fileContents,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("Import options.") ] RealmImportOptions options);

        /// <summary>
        /// Sets realm properties.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets realm properties.",
            remarks: "All the specified properties will be changed.")]
        void SetRealmSettings(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            RealmSettings settings);

        /// <summary>
        /// Creates a new synchronized realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates a new synchronized realm.",
            remarks: "Currently, automatic synchronization with Active Directory and LDAP servers is supported.")]
        CreateSyncRealmResult CreateRealmSync(
            RealmSyncParams syncParams);

        /// <summary>
        /// Gets synchronization options.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets synchronization options.",
            remarks: "Returns current synchronization options set for the synchronized realm.")]
        GetSyncRealmResult GetRealmSync(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm);

        /// <summary>
        /// Changes synchronization options.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Changes synchronization options.",
            remarks: "Specify new synchronization options for the realm.")]
        SetSyncRealmResult SetRealmSync(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            RealmSyncParams syncParams);
        

        /// <summary>
        /// Gets all hard tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets all hard tokens.",
            remarks: "Gets all hard tokens which were imported (both currently assigned and unassigned).")]
        IList<HardToken> GetHardTokens();

        /// <summary>
        /// Gets available (unassigned) tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets available (unassigned) tokens.",
            remarks: "Gets only hard tokens currently not assigned to a user.")]
        IList<HardToken> GetAvailableHardTokens();

        /// <summary>
        /// Deletes hard token.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes hard token.")]
        void DeleteHardToken(string hardTokenSerialNumber);

        /// <summary>
        /// Deletes hard tokens. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes hard tokens. Maximum number is 100.")]
        void DeleteHardTokens_Multiaction(List<string> hardTokenSerialNumbers);

        /// <summary>
        /// Assigns hard token to a user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Assigns hard token to a user.",
            remarks: "Will fail if the user has already assigned some other hard token or if the hard token is already assigned to some other user (use RevokeHardTokenFromUser or RevokeHardToken first).")]
        void AssignHardToken(
            string hardTokenSerialNumber,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);

        /// <summary>
        /// Revokes hard token from the specified user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Revokes hard token from the specified user.")]
        void RevokeHardTokenFromUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] UserRealm realm,
            [Description("For domain users, use samAccountName.")  ] string username);

        /// <summary>
        /// Revokes hard tokens from the specified users. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Revokes hard tokens from the specified users. Maximum number is 100.")]
        void RevokeHardTokenFromUser_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Revokes the specified hard token from a user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Revokes the specified hard token from a user.")]
        void RevokeHardToken(string hardTokenSerialNumber);

        /// <summary>
        /// Revokes the specified hard tokens from users. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Revokes the specified hard tokens from users. Maximum number is 100.")]
        void RevokeHardToken_Multiaction(List<string> hardTokenSerialNumbers);

        /// <summary>
        /// Updates counter of the hard token.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Updates counter of the hard token.",
            remarks: "Specify 2 consecutive OTPs generated with the hard token.")]
        void ResynchronizeHardToken(
            string hardTokenSerialNumber,
            string firstOtp,
            string secondOtp);

        /// <summary>
        /// Imports hard tokens.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Imports hard tokens.",
            remarks: "Currently, only PSKC format is supported.")]
        HardTokenImportResult ImportHardTokensFromPskc(
            string pskcContents,
            [Description("Needs to be specified only if the file is encrypted.") ] string pskcPassword);

        /// <summary>
        /// Gets all notification types.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets all notification types.",
            remarks: "Gets all possible notification types.")]
        List<string> GetAllNotificationTypes();

        /// <summary>
        /// Gets global settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets global settings.",
            remarks: "Gets global settings of the Authentication server.")]
        CoreSettings GetCoreSettings();

        /// <summary>
        /// Sets global settings.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets global settings.",
            remarks: "Sets global settings of the Authentication server. Specify only the settings which should be changed.")]
        void SetCoreSettings(CoreSettings settings);

        /// <summary>
        /// Gets settings for a component type.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets settings for a component type.")]
        List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\". If not specified, returns settings for all component types.") ] string componentType = null);

        /// <summary>
        /// Gets statistics for a component type.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets statistics for a component type.")]
        List<ComponentTypeWithStatistics> GetComponentTypeStatistics(
            [Description("Type of the authentication component. For custom components, use \"custom\". If not specified, returns statistics for all component types.") ] string componentType,
            [Description("Limit for the list of outdated components. If not specified, default value is 50.") ] int? listsLimit);

        /// <summary>
        /// Sets settings for a component type.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Sets settings for a component type.",
            remarks: "Multiple settings of multiple component types can be changed at once.")]
        void SetComponentTypeSettings(
            [Description("List of component types together with their settings. Specify only the component types and settings which should be changed.") ] List<ComponentTypeWithSettings> componentTypes);

        /// <summary>
        /// Gets settings for components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets settings for components.",
            remarks: "Returns settings for all instances of components of the specified type.")]
        List<ComponentInfoWithSettings> GetComponentSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\".") ] string componentType);

        /// <summary>
        /// Sets settings for components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Sets settings for components.",
            remarks: "Multiple settings of multiple components can be changed at once. Maximum number is 100.")]
        void SetComponentSettings(
            [Description("Type of the authentication component. For custom components, use \"custom\".") ] string componentType,
            [Description("List of components together with their settings. Specify only the components and settings which should be changed. For identification of the component, only Key is necessary.") ] List<ComponentWithSettings> components);

        /// <summary>
        /// Unregisters component instance.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Unregisters component instance.")]
        void UnregisterComponentByKey(
            [Description("Type of the authentication component. For custom components, use \"custom\".") ] string componentType,
            [Description("Unique component key.") ] string key);

        /// <summary>
        /// Unregisters component instance. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Unregisters component instance. Maximum number is 100.")]
        void UnregisterComponentByKeys_Multiaction(
            [Description("Type of the authentication component. For custom components, use \"custom\".") ] string componentType,
            [Description("Unique component keys.") ] List<string> keys);

        /// <summary>
        /// Get origins for all components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Get origins for all components.")]
        IList<string> GetAllOrigins();

        /// <summary>
        /// Get origins for all components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Get origins for all components.")]
        IList<OriginInfo> GetAllOriginsWithInfo();
        


        /// <summary>
        /// Gets list of API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets list of API credentials.",
            remarks: "This includes only manually created API credentials. It does not include API credentials for invited computers.")]
        List<ApiConsumerSettingsPublic> GetApiCredentials();

        /// <summary>
        /// Gets API credentials by user name.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets API credentials by user name.")]
        ApiConsumerSettingsPublic GetApiCredentialsByUsername(
            [Description("API credentials - user name (is unique).") ] string username);

        /// <summary>
        /// Gets list of component API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets list of component API credentials.",
            remarks: "This includes only API credentials created for invited computers.")]
        List<ApiConsumerSettingsPublic> GetComponentApiCredentials();

        /// <summary>
        /// Gets component API credentials by user name.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets component API credentials by user name.")]
        ApiConsumerSettingsPublic GetComponentApiCredentialsByUsername(
            [Description("API credentials - user name (is unique).") ] string username);

        /// <summary>
        /// Changes API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Changes API credentials.",
            remarks: "These parameters can be changed: Name, EnabledForAuthApi, EnabledForManagementApi. All these parameters must be always specified.")]
        ApiConsumerSettingsPublic UpdateApiCredentials(
            [Description("API credentials - user name (is unique).") ] string username,
            [Description("New parameters. All values must be specified.")  ] ApiConsumerSettingsUpdate updateParams);

        /// <summary>
        /// Creates new API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates new API credentials.",
            remarks: "API user name and password will be automatically generated and returned.")]
        ApiConsumerSettingsPublic CreateApiCredentials(
            [Description("Display name of API credentials.") ] string credentialsName,
            [Description("If these credentials can be used to call the authentication API (/auth).") ] bool enableAuthApi,
            [Description("If these credentials can be used to call the management API (/manage).") ] bool enableManagementApi);

        /// <summary>
        /// Deletes manually created API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes manually created API credentials.",
            remarks: "Use DeleteComponentApiCredentials to delete credentials for invited computer.")]
        void DeleteApiCredentials(
            [Description("API credentials - user name (is unique).") ] string username);

        /// <summary>
        /// Deletes manually created API credentials.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes manually created API credentials.",
            remarks: "Use DeleteComponentApiCredentials to delete credentials for invited computer. Maximum number is 100.")]
        void DeleteApiCredentials_Multiaction(
            [Description("API credentials - List of user names (are unique).") ] List<string> usersNames);

        /// <summary>
        /// Deletes API credentials for invited computer.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes API credentials for invited computer.")]
        void DeleteComponentApiCredentials(
            [Description("API credentials - user name (is unique).") ] string username,
            [Description("Whether to delete components which use these credentials, too.") ] bool deleteComponents);

        /// <summary>
        /// Deletes API credentials for invited computer.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes API credentials for invited computer. Maximum number is 100.")]
        void DeleteComponentApiCredentials_Multiaction(
            [Description("API credentials - List of user names (are unique).") ] List<string> usernames,
            [Description("Whether to delete components which use these credentials, too.") ] bool deleteComponents);



        /// <summary>
        /// Creates a RADIUS client definition.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates a RADIUS client definition.",
            remarks: "RADIUS client definition specifies a possibility to connect to a RADIUS server component.")]
        RadiusClientSettings CreateRadiusClient(
            [Description("RADIUS client settings. if this parameter is null, an empty (default) RADIUS client will be created.") ] RadiusClientSettings client,
            [Description("Component key of the RADIUS server component.") ] string componentKey);

        /// <summary>
        /// Gets defined RADIUS clients.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets defined RADIUS clients.",
            remarks: "Gets defined RADIUS clients for the specified RADIUS server component.")]
        List<RadiusClientSettings> GetRadiusClients(
            [Description("Component key of the RADIUS server component.") ] string componentKey);

        /// <summary>
        /// Deletes RADIUS client definition.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes RADIUS client definition.")]
        void DeleteRadiusClient(
            [Description("Unique RADIUS client ID.") ] string id,
            [Description("Component key of the RADIUS server component.") ] string componentKey);
        
        /// <summary>
        /// Updates RADIUS client definition. 
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Updates RADIUS client definition.",
            remarks: "All settings have to be specified. Use GetRadiusClientById to obtain them.")]
        void UpdateRadiusClient(
            RadiusClientSettings client,
            [Description("Component key of the RADIUS server component.") ] string componentKey);

        /// <summary>
        /// Gets single RADIUS client definition.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets single RADIUS client definition.")]
        RadiusClientSettings GetRadiusClientById(
            [Description("Unique RADIUS client ID.") ] string id,
            [Description("Component key of the RADIUS server component.") ] string componentKey);

        /// <summary>
        /// Creates an Identity Provider configuration.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates an Identity Provider configuration.",
            remarks: "Identity Provider configuration defines a specific protection of single original Identity Provider.")]
        IdentityProviderConfiguration CreateIdentityProviderConfiguration(
            [Description("Identity Provider configuration settings.") ] IdentityProviderConfiguration configuration,
            [Description("Component key of the Identity Provider server component.") ] string componentKey);

        /// <summary>
        /// Gets defined Identity Provider configurations.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets defined Identity Provider configurations.",
            remarks: "Gets defined Identity Provider configurations for the specified Identity Provider server component.")]
        List<IdentityProviderConfiguration> GetIdentityProviderConfigurations(
            [Description("Component key of the Identity Provider server component.") ] string componentKey);

        /// <summary>
        /// Deletes Identity Provider configuration.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes Identity Provider configuration.")]
        void DeleteIdentityProviderConfiguration(
            [Description("Unique Identity Provider configuration ID.") ] string id,
            [Description("Component key of the Identity Provider server component.") ] string componentKey);

        /// <summary>
        /// Updates Identity Provider configuration definition. 
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Updates Identity Provider configuration definition.",
            remarks: "All settings have to be specified. Use GetIdentityProviderConfigurationById to obtain them.")]
        void UpdateIdentityProviderConfiguration(
            IdentityProviderConfiguration configuration,
            [Description("Component key of the Identity Provider server component.") ] string componentKey);

        /// <summary>
        /// Gets single Identity Provider configuration definition.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets single Identity Provider configuration definition.")]
        IdentityProviderConfiguration GetIdentityProviderConfigurationById(
            [Description("Unique Identity Provider configuration ID.") ] string id,
            [Description("Component key of the Identity Provider server component.") ] string componentKey);



        /// <summary>
        /// Gets list of Authentication servers.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets list of Authentication servers.",
            remarks: "In AD mode, more servers can be returned (according to ALRILIX DNS records). Unavailable servers are returned, too.")]
        List<Server> GetServers();

        /// <summary>
        /// Deletes Authentication server entry.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes Authentication server entry.",
            remarks: "If the server still runs, it will register again automatically.")]
        void DeleteServer(string name);


        /// <summary>
        /// Gets information about the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets information about the user.",
            remarks: "Contains information about the user, their 2FA settings and 2FA state.")]
        UserProfile GetUserProfile(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);

        /// <summary>
        /// Sends mobile application to the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sends mobile application to the user.",
            remarks: "Returns mobile application installation link.")]
        string Provision(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);


        /// <summary>
        /// Sends mobile application to the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sends mobile application to the user.",
            remarks: "Returns mobile application installation link with base64 provisioning QR img.")]
        ProvisioningLinkQR ProvisionWithQR(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            [Description("Image format to be used (Png / Bmp) to save QR code") ] string qrImageFormat,
            [Description("If true, one bit of color per pixel will be used (B/W)") ] bool? qrOneBitPixel,
            [Description("QR code size in pixels") ] int? qrSize);

        /// <summary>
        /// Deprovisions the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deprovisions the user.",
            remarks: "Disables all authentication types and removes all authentication data (including secrets) for the user. Does not revoke hard token.")]
        void Deprovision(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);

        /// <summary>
        /// Deprovisions users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deprovisions users.",
            remarks: "Disables all authentication types and removes all authentication data (including secrets) for the users. Does not revoke hard token. Maximum number is 100.")]
        void Deprovision_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Sets 2FA types for the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets 2FA types for the user.",
            remarks: "Send only values which have to be changed.")]
        void SetAuthenticationTypes(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            AuthenticationTypes_Optional authenticationTypes);

        /// <summary>
        /// Sets 2FA types for the users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets 2FA types for the users.",
            remarks: "Send only values which have to be changed. Maximum number is 100.")]
        void SetAuthenticationTypes_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm,
            AuthenticationTypes_Optional authenticationTypes);

        /// <summary>
        /// Sets user profile properties.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets user profile properties.",
            remarks: "Specify only the settings in profileParams which should be changed.")]
        void SetUserProfileParams(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            ProfileParams profileParams);

        /// <summary>
        /// Sets users profile properties.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets users profile properties.",
            remarks: "Specify only the settings in profileParams which should be changed. Maximum number is 100.")]
        void SetUserProfileParams_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm,
            ProfileParams profileParams);

        /// <summary>
        /// Unlocks user if 2FA logins were locked.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Unlocks user if 2FA logins were locked.",
            remarks: "2FA logins are locked automatically when there are too many failed attempts.")]
        void UnlockUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);

        /// <summary>
        /// Unlocks users if 2FA logins were locked.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Unlocks users if 2FA logins were locked.",
            remarks: "2FA logins are locked automatically when there are too many failed attempts. Maximum number is 100.")]
        void UnlockUsers_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm);

        /// <summary>
        /// Gets list of users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets list of users.",
            remarks: "Optionally specify realm, realm category or structure path.")]
        List<UserProfile> GetUserList(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("Realm category.") ] string categoryFilter,
            [Description("Structure path") ] string structurePath);

        /// <summary>
        /// Creates user in the specified realm.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates user in the specified realm.",
            remarks: "Users can be created only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX).")]
        void CreateUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            [Description("User's phone number. Is used to send provisioning and OTP messages.") ] string phone,
            [Description("User's email. Can be used to send provisioning and OTP messages.") ] string email,
            [Description("User's display name. Displayed in user list, can be edited.") ] string displayname);


        /// <summary>
        /// Creates Web console administrator.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates Web console administrator.",
            remarks: "Web console administrators can log in to Web Console to perform ALRILIX administration. These accounts can be protected by 2FA, too.")]
        void CreateWebConsoleUser(
            string username,
            [Description("User's phone number. Is used to send provisioning and OTP messages.") ] string phone,
            string password,
            [Description("User's email. Can be used to send provisioning and OTP messages.") ] string email,
            [Description("User's display name. Displayed in user list, can be edited.") ] string displayname);

        /// <summary>
        /// Creates the Web console administrator user with provided salted password.
        /// </summary>
        void CreateWebConsoleUserWithSalt(
            string username,
            string phone,
            string email,
            string displayname,
            string passwordHashed,
            string passwordSalt);

        /// <summary>
        /// Deletes the specified user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes the specified user.",
            remarks: "Users can be deleted only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX).")]
        void DeleteUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);


        /// <summary>
        /// Deletes the specified users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes the specified users.",
            remarks: "Users can be deleted only in realms owned by ALRILIX (in AD mode, the default domain realm is not owned by ALRILIX). Maximum number is 100.")]
        void DeleteUsers_Multiaction(
            [Description("List of username and realm objects. username = For domain users, use samAccountName, realm = User's realm. In AD mode, send null to authentication methods to use the default domain.")  ] List<UsernameWithRealm> usersWithRealm);


        /// <summary>
        /// Deletes Web console administrator.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes Web console administrator.")]
        void DeleteWebConsoleUser(string username);

        /// <summary>
        /// Deletes Web console administrators. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Deletes Web console administrators. Maximum number is 100.")]
        void DeleteWebConsoleUsers_Multiaction(List<string> adminsNames);

        /// <summary>
        /// This member has no OperationContract or WebInvoke attribute, so WCF leaves it out of the
        /// service contract. As a result it appears neither at the /manage endpoint nor in the
        /// Swagger document. Only code holding a reference to the implementing object can call it.
        /// Because it is still a C# interface member, every implementation must provide a body for
        /// it. Unlike the public DeleteWebConsoleUser, it also lacks the FaultContract attribute,
        /// so it has no declared WelvaliaFault.
        /// </summary>
        void DeleteWebConsoleUserInternal(string username);

        /// <summary>
        /// Changes Web console administrator password.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Changes Web console administrator password.")]
        void ChangeWebConsoleUserPassword(
            string username,
            string currentPassword,
            string newPassword);


        /// <summary>
        /// Automatically registers users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Automatically registers users.",
            remarks: "Creates the realm and user if they do not exist. Can be used for auto-registration on first login.")]
        void AutoRegisterUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm_WithAutoRegParams realm,
            [Description("For domain users, use samAccountName.") ] string username);

        /// <summary>
        /// Gets total statistics about all existing users.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets total statistics about all existing users.")]
        UserStatistics GetUserStatistics(
            [Description("Limit for the lists of users. If not specified, default value is 50.") ] int? listsLimit);

        /// <summary>
        /// Gets master recovery key for the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets master recovery key for the user.",
            remarks: "If the user has 2FA enabled, the master recovery key can be used once to log in instead of any other authentication type. The MRK will be usable only from one component instance - specified by componentKey and componentType.")]
        Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            string componentKey,
            string componentType);

        /// <summary>
        /// Gets state of Authentication servers version.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets state of Authentication servers version.",
            remarks: "Obtains information about the latest version and if the current Authentication servers are up to date. Considers the highest version of all the installed and reachable servers (according to DNS records).")]
        ProductVersionState GetProductVersionState();


        /// <summary>
        /// Now obsolete. Use GetPropertiesForCustomizableFields instead. Gets possible properties for obtaining mobile numbers.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Now obsolete. Use GetPropertiesForCustomizableFields instead. Gets possible properties for obtaining mobile numbers.",
            remarks: "Gets properties from which MobileNumberAttribute (SetCoreSettings) can be selected.")]
        [Obsolete("Use GetPropertiesForCustomizableFields instead.")]
        IList<SchemaProperty> GetMobileNumberProperties(
            [Description("Get only the most probably usable properties.") ] bool preferred);

        /// <summary>
        /// Gets possible properties for mobileNumber / email / displayName.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets possible properties for mobileNumber / email / displayName.",
            remarks: "Gets properties from which customizable fields (SetCoreSettings) can be selected.")]
        IList<SchemaProperty> GetPropertiesForCustomizableFields(
            [Description("Get only the most probably usable properties for specified field type.") ] bool preferred,
            [Description("Specifies field type. Possible values: 0 - mobile number, 1 - email, 2 - display name") ] CustomizableFieldTypes fieldType);

        /// <summary>
        /// Gets user groups.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets user groups.",
            remarks: "Gets groups from which AllowedVpnGroup (UpdateRadiusClient) can be selected.")]
        IList<Group> GetGroups();

        /// <summary>
        /// Gets user properties.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets user properties.",
            remarks: "Gets properties usable in the DeliverySettings command lines (SetCoreSettings).")]
        IList<SchemaProperty> GetUserProperties();


        /// <summary>
        /// Invalidates cache for the user.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Invalidates cache for the user.",
            remarks: "For Active Directory, user profiles are cached on the Authentication server. Use this to be able to obtain current data in GetUserProfile.")]
        void InvalidateCachedUser(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username);


        /// <summary>
        /// Creates a new invitation for components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Creates a new invitation for components.",
            remarks: "Components can call VerifyInvitation to obtain API credentials and be listed in the invited computers list. Invitation code will be generated automatically.")]
        Invitation CreateInvitation(
            [Description("Invitation display name.")  ] string name,
            [Description("Expiration time.")  ] DateTime expires,
            [Description("How many times the invitation can be used. The same invitation can be used for multiple components.")  ] uint maxUsages);

        /// <summary>
        /// Gets all invitations.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets all invitations.",
            remarks: "Returns invitations including invalid (e.g. expired) ones.")]
        List<Invitation> GetInvitations();


        /// <summary>
        /// Manually cancel an invitation.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Manually cancel an invitation.")]
        void CancelInvitation(
            [Description("Invitation display name.")  ] string name);

        /// <summary>
        /// Manually cancel an invitations. Maximum number is 100.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Manually cancel an invitations. Maximum number is 100.")]
        void CancelInvitations_Multiaction(
            [Description("Invitation display name.")  ] List<string> names);

        /// <summary>
        /// Gets information about Authentication server usable by components.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets information about Authentication server usable by components.")]
        CoreServerInfo GetCoreServerInfo();

        /// <summary>
        /// Sets settings related to external access.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sets settings related to external access.",
            remarks: "If url is provided and thumbprint is not provided, the settings are not saved (only the certificate info from the url is returned).")]
        CoreServerInfo SetExternalAccessSettings(
            [Description("URL for external access.") ] string url,
            [Description("Thumbprint of proxy certificate.") ] string thumbprint,
            [Description("Whether to still use internal addresses in the invitation.") ] bool noIncludeInternal);


        /// <summary>
        /// Gets general information about Authentication server.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets general information about Authentication server.")]
        CoreInfo GetCoreInfo();



        /// <summary>
        /// Gets report event filter options.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets report event filter options.")]
        ReportFilterOptions GetReportFilterOptions();

        /// <summary>
        /// Gets events report.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets events report.",
            remarks: "Get events report response based on the specified filter.")]
        ReportEventUiDataResponse GetEventReport(
            ReportFilter filter,
            int firstRowIndex,
            int lastRowIndex);

        /// <summary>
        /// Gets events report.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Gets events report.",
            remarks: "Get events report graph based on the specified filter.")]
        ReportGraphDataResponse GetEventReportGraph(
            ReportFilter filter,
            [Description("Maximum number of records per event type in the time graph.") ] int timeDataLimit,
            [Description("Maximum number of event types in time graph.") ] int timeLabelLimit,
            [Description("Maximum number of event types in pie graph. All the other event types are returned as 'Others'.") ] int pieLabelLimit);

        /// <summary>
        /// Export report.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfPath(
            summary: "Export report.",
            remarks: "Get events report response based on the specified filter exported in specified file format. Use DownloadExportedReport to download generated file.")]
        string GenerateEventReportExport(
            ReportFilter filter,
            [Description("Supported file formats: csv")] string format,
            [Description("The difference in minutes between the time on the local computer and Universal Coordinated Time (UTC).")  ] int? timezoneOffset);

        /// <summary>
        /// Check ElasticSearch connection.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph]
        [SwaggerWcfHidden]
        bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash);



        /// <summary>
        /// Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.")]
        string MakeCredentialOptions(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            [Description("Human readable name for the user account.") ] string displayName);

        /// <summary>
        /// Registers FIDO credential.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Registers FIDO credential.")]
        void MakeCredential(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.") ] UserRealm realm,
            [Description("For domain users, use samAccountName.") ] string username,
            [Description("Registration response from the FIDO authenticator.") ] string attestationResponse);



        /// <summary>
        /// Exports all data.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Exports all data.",
            remarks: "Exports all data (users, settings) to a separate storage.")]
        void ExportData(
            [Description("Export settings.") ] DataExportSettings settings);

        /// <summary>
        /// Gets state of data export.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Gets state of data export.",
            remarks: "Gets state of current or last data export. Returns null if no export was issued yet.")]
        DataExportState GetDataExportState();

        /// <summary>
        /// Sends a test email.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Sends a test email.",
            remarks: "Use to test SMTP settings.")]
        void SendTestEmail(
            [Description("SMTP server address.") ] string smtp,
            [Description("SMTP server port.") ] int port,
            [Description("Login to SMTP server.") ] string login,
            [Description("Password for specified login.") ] string password,
            [Description("Sender address.") ] string senderEmail,
            [Description("SSL/TLS mode of the SMTP server. 0 - none, 1 - auto, 2 - SSL on connect, 3 - start TLS, 4 - start TLS when available ") ] SmtpSecurity sslTls,
            [Description("Email address to send the test email to.") ] string targetEmail);


        /// <summary>
        /// Validates the provided command.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            summary: "Validates the provided command.",
            remarks: "Returns information about the parsed command.")]
        CommandInfo ValidateCommand(
            [Description("Command to validate.") ] string command,
            [Description("Type of message the command is used for. Possible values: 1 - provisioning, 2 - sending OTP.") ] MessageType messageType);
    }
}
