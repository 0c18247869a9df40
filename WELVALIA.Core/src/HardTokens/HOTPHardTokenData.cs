/*
 * HOTP hard token: the constructor pins TypeId "HOTP" and Version 1, a persisted Counter is added,
 * and Clone deep-copies the token through a JSON round trip.
 */
using System;
using WELVALIA.Services.Interfaces.DTOs;
using Newtonsoft.Json;

namespace WELVALIA.Core.HardTokens
{
	[Serializable]
	public class HOTPHardTokenData : HardTokenData
	{
		public HOTPHardTokenData()
		{
			// use default values
			Version = 1;
			TypeId = "HOTP";
		}

		[JsonProperty(PropertyName = "Counter")]
		public long Counter { get; set; }

		[JsonIgnore]
		public override TokenTypes HardTokenType
		{
			get { return TokenTypes.HOTP; }
		}

		public HOTPHardTokenData Clone()
		{
			return JsonConvert.DeserializeObject<HOTPHardTokenData>(JsonConvert.SerializeObject(this));
		}
	}
}
