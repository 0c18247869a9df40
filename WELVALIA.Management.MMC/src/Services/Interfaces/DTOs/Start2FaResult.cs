/*
 * Converts a StartTwoFactorResult into the older result shape and copies the push and offline
 * cache fields unchanged.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class Start2FaResult
	{
		public Start2FaResult(StartTwoFactorResult newResult)
		{
			// A whitelisted result replaces the type list with WhiteListed; otherwise the new
			// types are mapped onto the older enum.
			if(newResult.Whitelisted)
				this.AllTwoFaTypes = TwoFactorAuthenticationTypes.WhiteListed;
			else
				AllTwoFaTypes = newResult.AllTwoFaTypes.ToOldTwoFactorAuthenticationTypesEnum();
			this.PushChallengeId = newResult.PushChallengeId;
			this.PushIdenticon = newResult.PushIdenticon;
			this.OfflineCacheKey = newResult.OfflineCacheKey;
		}

		/// <summary>
		/// Serialized under the member name TwoFaTypes.
		/// </summary>
		[DataMember(Name = "TwoFaTypes")]
		public TwoFactorAuthenticationTypes AllTwoFaTypes { get; set; }

		[DataMember()]
		public string PushChallengeId { get; set; }

		[DataMember()]
		public string PushIdenticon { get; set; }

		[DataMember()]
		public string OfflineCacheKey { get; set; }
	}
}
