/*
 * Data contracts for API credentials. ApiConsumerSettingsUpdate carries only the fields a caller
 * can change: the display name and the two flags that allow the credentials on the authentication
 * and management APIs. ApiConsumerSettingsPublic is the full view of one credential, with its user
 * name, password, how it was created and the invitation details.
 */
using WELVALIA.Services.Interfaces.DTOs;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public class ApiConsumerSettingsUpdate
    {
        [DataMember]
        [Description("Display name of API credentials.")]
        public string Name { get; set; }
        [DataMember]
        [Description("If these credentials can be used to call the authentication API (/auth).")]
        public bool EnabledForAuthApi { get; set; }
        [DataMember]
        [Description("If these credentials can be used to call the management API (/manage).")]
        public bool EnabledForManagementApi { get; set; }
    }

    [DataContract]
    public class ApiConsumerSettingsPublic
    {
        [DataMember]
        [Description("API credentials - user name (is unique).")]
        public string ApiUsername { get; set; }
        [DataMember]
        [Description("API credentials - password.")]
        public string ApiPassword { get; set; }
        [DataMember]
        [Description("Display name of API credentials.")]
        public string Name { get; set; }
        /// <summary>
        /// Serialized through the CredentialsType enum; its description lists 0, 1 and 2 as the
        /// possible values.
        /// </summary>
        [DataMember]
        [Description("Possible values: 0 - manually created, 1 - Web console admin login, 2 - credentials for an invited computer.")]
        public CredentialsType Type { get; set; }
        [DataMember]
        [Description("If these credentials can be used to call the authentication API (/auth).")]
        public bool EnabledForAuthApi { get; set; }
        [DataMember]
        [Description("If these credentials can be used to call the management API (/manage).")]
        public bool EnabledForManagementApi { get; set; }
        [DataMember]
        [Description("If these credentials were automatically created to invite the computer where Authentication server is installed.")]
        public bool CoreComputer { get; set; }
        /// <summary>
        /// Per its description, this is filled only for credentials created for an invited
        /// computer, and CoreComputer marks the computer that hosts the Authentication server.
        /// </summary>
        [DataMember]
        [Description("Contains name of invitation used to create these credentials (only for credentials for an invited computer).")]
        public string InvitationName { get; set; }
    }
}
