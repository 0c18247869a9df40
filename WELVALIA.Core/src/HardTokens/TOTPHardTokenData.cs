/*
 * TOTP hard token: the constructor pins TypeId "TOTP" and Version 1. It adds the interval length,
 * the clock drift and a time-step counter, and Clone deep-copies the token through a JSON round
 * trip.
 */
using System;
using WELVALIA.Services.Interfaces.DTOs;
using Newtonsoft.Json;

namespace WELVALIA.Core.HardTokens
{
	[Serializable]
	public class TOTPHardTokenData : HardTokenData
	{
		public TOTPHardTokenData()
		{
			// use default values
			Version = 1;
			TypeId = "TOTP";
		}

		[JsonProperty(PropertyName = "TimeInterval")]
		public long TimeIntervalSeconds { get; set; }

		[JsonProperty(PropertyName = "TimeDriftSeconds")]
		public long TimeDriftSeconds { get; set; }

		/// <summary>
		/// Persisted under the same "Counter" JSON name that HOTPHardTokenData uses for its
		/// counter.
		/// </summary>
		[JsonProperty(PropertyName = "Counter")]
		public long TimeIntervalCounter { get; set; }

		[JsonIgnore]
		public override TokenTypes HardTokenType
		{
			get { return TokenTypes.TOTP; }
		}

		public TOTPHardTokenData Clone()
		{
			return JsonConvert.DeserializeObject<TOTPHardTokenData>(JsonConvert.SerializeObject(this));
		}
	}
}
