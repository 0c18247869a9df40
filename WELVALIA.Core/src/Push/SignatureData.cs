/*
 * Turns a stored signature into a record holding its sign, the challenge JSON, the offline cache
 * key and a computed expiry. The timestamp string is parsed, falling back to the current local
 * time when it is missing or unparseable. Expiration is that time plus lifetime seconds, so
 * 12:00:00 with lifetime 150 expires at 12:02:30.
 */
using WELVALIA.Core.Storage;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Core.ThriftPush;
using WELVALIA.Utilities.Collections;
using System;

namespace WELVALIA.Core.Push
{
	public class SignatureData
	{
		public SignatureData(WELVALIA.Core.Thrift.Api.Signature signature, string challengeJson, string offlineCacheKey, int lifetime)
		{
			Sign = signature.Sign;

			ChallengeJson = challengeJson;
			OfflineCacheKey = offlineCacheKey;

			var timestamp = SignatureTimestampGenerator.TimestampStrToDateTime(signature.Timestamp);
			if (timestamp.HasValue)
			{
				Timestamp = timestamp.Value;
			}
			else
			{
				Timestamp = SignatureTimestampGenerator.GenerateTimestampRaw();
			}

			Expiration = Timestamp.AddSeconds(lifetime);
		}

		public string Sign { get; set; }

		public DateTime Timestamp { get; private set; }
		public DateTime Expiration { get; private set; }

		public string ChallengeJson { get; private set; }
		public string OfflineCacheKey { get; private set; }
	}
}
