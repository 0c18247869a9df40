using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Information about statistics of a component type.
    /// </summary>
    [DataContract]
    public class ComponentTypeStatistics
    {
        /// <summary>
        /// Total count of components.
        /// </summary>
        [DataMember, Description("Total count of components.")]
        public int Count { get; set; }

        /// <summary>
        /// Count of out of date components.
        /// </summary>
        [DataMember, Description("Count of out of date components.")]
        public int OutOfDateCount { get; set; }

        /// <summary>
        /// Count of components which allow non-2FA users.
        /// </summary>
        [DataMember, Description("Count of components which allow non-2FA users.")]
        public int AllowNon2FaUsersCount { get; set; }

        /// <summary>
        /// Oldest found component version.
        /// </summary>
        [DataMember, Description("Oldest found component version.")]
        public string OldestVersion { get; set; }

        /// <summary>
        /// Oldest found component app version.
        /// </summary>
        [DataMember, Description("Oldest found component app version.")]
        public string OldestAppVersion { get; set; }

        /// <summary>
        /// Newest found component app version.
        /// </summary>
        [DataMember, Description("Newest found component app version.")]
        public string NewestAppVersion { get; set; }

        /// <summary>
        /// List of some components which are out of date (if there is a lot of out of date components, only some of them are returned).
        /// </summary>
        [DataMember, Description("List of some components which are out of date (if there is a lot of out of date components, only some of them are returned).")]
        public List<string> SomeOutOfDate { get; set; }

        /// <summary>
        /// List of some components which allow non-2FA users (if there is a lot of such components, only some of them are returned).
        /// </summary>
        [DataMember, Description("List of some components which allow non-2FA users (if there is a lot of such components, only some of them are returned).")]
        public List<string> SomeAllowNon2FaUsers { get; set; }

        /// <summary>
        /// Max count of Service Providers in Identity Provider Connector
        /// </summary>
        [DataMember, Description("Max count of Service Providers in Identity Provider Connector")]
        public int? IpcSpMaxCount { get; set; }
    }
}
