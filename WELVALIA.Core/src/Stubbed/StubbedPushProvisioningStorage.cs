/*
 * Keeps simulated push data in static dictionaries: token keys by phone number and signature data
 * by challenge id, where a signature's Sign value serves as its challenge id. savePhoneMessages
 * merges incoming keys and signatures, and insertEmptySignature records a pending challenge.
 * deleteSignature and cleanupSignatures remove entries and report whether none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Push;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core.Stubbed
{
    public class StubbedPushProvisioningStorage : IPushProvisioningServiceStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly object _lock = new object();

        static readonly int signatureExpirationSec = 1;
        static Dictionary<string, TokenKey> _tokenKeys = new Dictionary<string, TokenKey>
        {
            {"+15550100001", new TokenKey() { PublicKey = "k1" }},
            {"+15550100002", new TokenKey() { PublicKey = "k2" }}
        };

        private static Dictionary<string, SignatureData> _signatures = new Dictionary<string, SignatureData>
        {
            {"chid1", new SignatureData(new Signature() { Sign = "s1" }, null, null)},
            {"chid2", new SignatureData(new Signature() { Sign = "s2" }, null, null)}
        };
        
        public void savePhoneMessages(PhoneMessages phoneMessages)
        {
            lock (_lock)
            {
                // Existing keys are overwritten and new ones added, while keys absent from the
                // message are kept.
                foreach (var key in phoneMessages.TokenKeys)
                {
                    if (_tokenKeys.ContainsKey(key.Key))
                        _tokenKeys[key.Key] = key.Value;
                    else
                        _tokenKeys.Add(key.Key, key.Value);
                }

                // Signatures are keyed by Sign, matching extractChallengeIdFromSignature, and a
                // null Sign makes the dictionary throw ArgumentNullException.
                foreach (var s in phoneMessages.Signatures)
                {
                    if (_signatures.ContainsKey(s.Sign))
                        _signatures[s.Sign] = new SignatureData(s, null, null);
                    else
                        _signatures.Add(s.Sign, new SignatureData(s, null, null));
                }
            }
        }

        public Option<SignatureData> getSignature(string challengeId)
        {
            lock (_lock)
            {
                return _signatures.ContainsKey(challengeId) ?
                    (Option<SignatureData>) new Some<SignatureData>(_signatures[challengeId]) : new None<SignatureData>();
            }
        }

        public string getOfflineCacheKey(string challengeId)
        {
            // Always returns null, so the offline cache key stored by insertEmptySignature is
            // never handed back.
            return null;
        }

        public bool deleteSignature(string challengeId)
        {
            lock (_lock)
            {
                if (_signatures.ContainsKey(challengeId))
                    _signatures.Remove(challengeId);
                // Returns true when the store is empty after the removal, whether or not
                // challengeId was present.
                return _signatures.Count == 0;
            }
        }

        public void insertEmptySignature(string challengeId, string challengeJson, string timestamp, string offlineCacheKey)
        {
            lock (_lock)
            {
                // Overwrites any entry with the same challenge id, and the new signature carries
                // only the timestamp.
                _signatures[challengeId] = new SignatureData(new Signature {Timestamp = timestamp}, challengeJson, offlineCacheKey);
            }
        }

        public string extractChallengeIdFromSignature(Signature signature)
        {
            return signature.Sign;
        }

        public bool cleanupSignatures()
        {
            lock (_lock)
            {
                var now = DateTime.Now;
                // ToList takes a snapshot first, because removing from a dictionary while
                // enumerating it throws. An entry expires one second after its Timestamp: stamped
                // at t, it is kept at t+0.5s and removed at t+2s.
                foreach (var sign in _signatures.Where(sign => sign.Value.Timestamp.AddSeconds(signatureExpirationSec) < now).ToList())
                    _signatures.Remove(sign.Key);
                return _signatures.Count == 0;
            }
        }
    }
}
