/*
 * Pairs the OcsData kept on the server with the OTP hashes sent to the client, both produced by
 * one GenerateAll call.
 */
using WELVALIA.Core.Offline.OfflineCacheState;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Offline
{
	public class OfflineOtpsGeneratorResult
	{
		public OcsData StateToSave { get; private set; }

		public OfflineOtpHashes HashesToSend { get; private set; }

		public OfflineOtpsGeneratorResult(OcsData stateToSave, OfflineOtpHashes hashesToSend)
		{
			StateToSave = stateToSave;
			HashesToSend = hashesToSend;
		}
	}
}
