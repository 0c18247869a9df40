/*
 * Push notification plumbing. An API client sends pushes, fetches phone messages, pings and closes
 * its connection. A storage keeps signatures per challenge id. A thread interface exposes both,
 * starts or stops phone message retrieval and sends pushes for a user. PushUserData carries the
 * username, realm, component and IP address a push belongs to.
 */
using WELVALIA.Core.Statistics;
using WELVALIA.Services.Interfaces;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Services.Interfaces.DTOs;
using System.Threading.Tasks;
using WELVALIA.Core.Licensing;
using WELVALIA.Utilities.Exceptions;
using Newtonsoft.Json;

namespace WELVALIA.Core.Push
{
    public interface IPushProvisioningServiceApi
    {
        bool SendPushNotification(string phoneNumber, string message, string challenge, string userId);
        PhoneMessages2 GetPhoneMessages2(bool holdConnection);
        bool Ping();
        void CloseConnection();
    }

    public interface IPushProvisioningServiceStorage
    {
        void savePhoneMessages(PhoneMessages2 phoneMessages, TaskCompletionSource<bool> tokensProcessedSignal = null);
        Option<SignatureData> getSignature(string challengeId);
        /// <summary>
        /// if signature doesn't exists, return false
        /// </summary>
        bool deleteSignature(string challengeId);
        /// <summary>
        /// Records a challenge that has no signature yet, together with its JSON, timestamp,
        /// offline cache key and push timeout.
        /// </summary>
        void insertEmptySignature(string challengeId, string challengeJson, string timestamp, string offlineCacheKey, int pushTimeout);
        bool cleanupSignatures();
        string getOfflineCacheKey(string challengeId);
    }

    /// <summary>
    /// Because this is a struct, it is copied on assignment, so changing a copy does not change the
    /// caller's value.
    /// </summary>
    public struct PushUserData
    {
        public string username;
        public string realm;
        public int componentId;
        public string componentIdNew;
        public string componentStr;
        
        public string IPaddress;
    }

    public interface IPushProvisioningServiceThread
    {
        void StartGetPhoneMessages();
        void StopGetPhoneMessages();
        void SetGetPhoneMessagesTimeout(bool useBigTimeout);
        SendPushNotificationResult SendPushNotification(string phoneNumber, PushUserData pushUserData, bool generateOfflineCacheKey, string userId);
        IPushProvisioningServiceApi PushProvApi { get; }
        IPushProvisioningServiceStorage PushProvStorage { get; }
    }
}
