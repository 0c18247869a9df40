/*
 * Keeps push signatures by id: bulk save and load, saving one signature with its challenge JSON,
 * offline cache key and lifetime, single lookup, delete, offline cache key lookup, and clearing
 * everything.
 */
using WELVALIA.Core.Push;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Thrift.Api;
using System.Collections.Generic;

namespace WELVALIA.Core.ThriftPush
{
    public interface IThriftPushProvSignaturesStorage
    {
        void Save(Dictionary<string, Signature> signatures);
        void SaveOne(string id, Signature signature, string challengeJson, string offlineCacheKey, int lifetime);
        Dictionary<string, SignatureData> Load();
        void Clear();
        SignatureData getSignature(string id);
        bool deleteSignature(string id);
        string getOfflineCacheKey(string id);
    }
}
