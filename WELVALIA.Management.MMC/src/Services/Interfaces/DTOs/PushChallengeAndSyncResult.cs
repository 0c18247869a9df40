using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using SwaggerWcf.Attributes;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// Result of push authentication progress.
    /// </summary>
    [DataContract]
    public class PushChallengeAndSyncResult
    {
        /// <summary>
        /// Result of current authentication.
        /// </summary>
        [DataMember]
        [Description("Result of current authentication.")]
        public PushChallengeResult PushChallengeResult { get; set; }

        /// <summary>
        /// Data to store in offline cache.
        /// </summary>
        [DataMember]
        [Description("Data to store in offline cache.")]
        public OfflineOtpHashes OfflineOtpHashes { get; set; }

        /// <summary>
        /// Pre-generated master recovery key to be stored in offline cache.
        /// </summary>
        [DataMember]
        [Description("Pre-generated master recovery key to be stored in offline cache.")]
        public Mrk MasterRecoveryKey { get; set; }

        /// <summary>
        /// FIDO data for offline cache.
        /// </summary>
        [DataMember]
        [Description("FIDO data for offline cache.")]
        public OfflineFido Fido { get; set; }
    }
}
