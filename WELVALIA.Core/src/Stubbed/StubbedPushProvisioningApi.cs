/*
 * Simulates the push provisioning service. GetPhoneMessages returns copies of a static token-key
 * map and signature list together with the configured timeouts. Each SendPushNotification appends
 * a signature that carries only a timestamp, so the list grows with every call. Both collections
 * are static and therefore shared by every instance.
 */
using System.Collections.Generic;
using WELVALIA.Core.Push;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Thrift.Api;
using NLog;

namespace WELVALIA.Core.Stubbed
{
    public class StubbedPushProvisioningApi : IPushProvisioningServiceApi
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly object _lock = new object();


        static Dictionary<string, TokenKey> _tokenKeys = new Dictionary<string, TokenKey>
        {
            {"+15550100001", new TokenKey() { PublicKey = "k1" }},
            {"+15550100002", new TokenKey() { PublicKey = "k2" }}
        };

        private static List<Signature> _signatures = new List<Signature>
        {
            new Signature() { Sign = "s1" },
            new Signature() { Sign = "s2" }
        };

        private readonly int _nextTimeoutBigSec;
        private readonly int _nextTimeoutSmallSec;

        public StubbedPushProvisioningApi()
        {
            // The default timeouts are 60 and 1 seconds.
            _nextTimeoutBigSec = 60;
            _nextTimeoutSmallSec = 1;
        }

        public StubbedPushProvisioningApi(int nextTimeoutBigSec, int nextTimeoutSmallSec)
        {
            _nextTimeoutBigSec = nextTimeoutBigSec;
            _nextTimeoutSmallSec = nextTimeoutSmallSec;
        }

        public PhoneMessages GetPhoneMessages(bool holdConnection)
        {
            // holdConnection is ignored. The new Dictionary and List keep callers from adding or
            // removing entries in the stored collections.
            lock (_lock)
            {
                return new PhoneMessages
                {
                    TokenKeys = new Dictionary<string, TokenKey>(_tokenKeys),
                    Signatures = new List<Signature>(_signatures),
                    NextTimeoutBigSec = _nextTimeoutBigSec,
                    NextTimeoutSmallSec = _nextTimeoutSmallSec
                    
                };              
            }
        }

        public bool SendPushNotification(string phoneNumber, string message, string challenge, string userId)
        {
            Logger.Trace("Stubbed push notification sending.");
            lock (_lock)
            {
                // Only Timestamp is set, so the added signature has no Sign value.
                _signatures.Add(new Signature {Timestamp = SignatureTimestampGenerator.GenerateTimestamp()});
            }

            return true;
        }

        public bool Ping()
        {
            Logger.Trace("Stubbed push provisioning service ping; returning true.");
            return true;
        }

        /// <summary>
        /// There is nothing to close, because the stub holds no connection.
        /// </summary>
        public void CloseConnection()
        {
        }
    }
}
