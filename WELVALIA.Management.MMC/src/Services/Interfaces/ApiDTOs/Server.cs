/*
 * Describes one server entry for display: where it runs and listens, its version and data
 * compatibility, whether it answered this call, any reachability error, and whether it may be
 * deleted.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class Server
    {
        [DataMember]
        [Description("Computer name where the server runs.")]
        public string Hostname { get; set; }

        /// <summary>
        /// ushort covers exactly the 0 to 65535 port range, so larger numbers cannot be
        /// represented.
        /// </summary>
        [DataMember]
        [Description("Port where the server listens.")]
        public ushort Port { get; set; }

        [DataMember]
        [Description("Server version (if could be contacted).")]
        public string Version { get; set; }

        [DataMember]
        [Description("Server data compatibility. Used to check if the server can operate on the data version (data in Active Directory or in the database).")]
        public int DataCompatibility { get; set; }

        [DataMember]
        [Description("If it is the server which was contacted by this API call.")]
        public bool IsActive { get; set; }

        /// <summary>
        /// HasError and ErrorMessage belong together: ErrorMessage is the text to read when
        /// HasError is true.
        /// </summary>
        [DataMember]
        [Description("If there is some error (i.e. server is unreachable/offline). ErrorMessage contains more details.")]
        public bool HasError { get; set; }

        [DataMember]
        [Description("Message explaining why the server is unreachable/offline.")]
        public string ErrorMessage { get; set; }

        [DataMember]
        [Description("If the server entry can be deleted.")]
        public bool CanBeDeleted { get; set; }
    }
}
