using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.ComponentModel;   
    using System.Runtime.Serialization;
    
    ///<summary>
    /// Represents user name together with the user realm (domain).
    ///</summary>
    ///<remarks>
    /// Just the username is not enough because the same user name can exist in multiple domains and there can be users
    /// defined locally in the component (mostly e.g. VPN).
    ///</remarks>
    [DataContract]
    public class UsernameWithRealm
    {
        /// <summary>
        /// Needed because one user name can exist in several realms; pair it with Username for
        /// identity.
        /// </summary>
        [DataMember]
        [Description("Realm the user belongs to.")]
        public UserRealm Realm { get; set; }

        [DataMember]
        [Description("User name.")]
        public string Username { get; set; }
    }
}
