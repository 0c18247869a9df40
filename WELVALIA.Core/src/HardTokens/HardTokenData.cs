/*
 * Abstract JSON-serializable description of a hard OTP token. TypeId and Version are write-once,
 * so the values a subclass constructor sets fix the token's kind for good. DateWindowValid checks
 * the validity window against the current UTC time.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.HardTokens.Import;
using WELVALIA.Core.HardTokens.Json;
using Newtonsoft.Json;

namespace WELVALIA.Core.HardTokens
{
	[Serializable]
	[JsonConverter(typeof(JsonHardTokenConverter))]
	public abstract class HardTokenData
	{
		internal const string TypeIdKey = "TypeId";
		internal const string VersionKey = "Version";

		/// <summary>
		/// Runs before the subclass constructor, so these defaults are in place before TypeId and
		/// Version are pinned; deserialized data may overwrite them.
		/// </summary>
		protected HardTokenData()
		{
			OTPLength = 6;
			HashAlgorithm = HashAlgorithmType.NotSpecified;
			StartDate = PskcImporterConstants.DefaultStartDate;
			ExpiryDate = PskcImporterConstants.DefaultExpiryDate;
		}

		[JsonProperty(PropertyName = TypeIdKey)]
		public string TypeId {
			get { return _typeId; }
			set {
				if (!String.Equals(_typeId, value))
				{
					if (String.IsNullOrEmpty(_typeId))
					{
						_typeId = value;
					}
					else
					{
						throw new InvalidOperationException("A hard token type ID cannot be changed.");
					}
				}
			}
		}

		[JsonProperty(PropertyName = VersionKey)]
		public int Version {
			get { return _version.GetValueOrDefault(); }
			set {
				if (!value.Equals(_version))
				{
					if (!_version.HasValue)
					{
						_version = value;
					}
					else
					{
						throw new InvalidOperationException("A hard token version cannot be changed.");
					}
				}
			}
		}

		[JsonProperty(PropertyName = "SerialNumber")]
		public string SerialNumber { get; set; }

		[JsonProperty(PropertyName = "SharedSecret")]
		public byte[] SharedSecret { get; set; }

		[JsonProperty(PropertyName = "OTPLength")]
		public int OTPLength { get; set; }

		[JsonProperty(PropertyName = "HashAlgorithm")]
		public HashAlgorithmType HashAlgorithm { get; set; }

		[JsonProperty(PropertyName = "AssignedUserGuid")]
		public string AssignedUserGuid { get; set; }

		[JsonProperty(PropertyName = "Manufacturer")]
		public string Manufacturer { get; set; }

		[JsonProperty(PropertyName = "Issuer")]
		public string Issuer { get; set; }

		[JsonProperty(PropertyName = "StartDate")]
		public DateTime StartDate { get; set; }

		[JsonProperty(PropertyName = "ExpiryDate")]
		public DateTime ExpiryDate { get; set; }

		[JsonIgnore]
		public abstract WELVALIA.Services.Interfaces.DTOs.TokenTypes HardTokenType { get; }

		private string _typeId;

		private int? _version;
	}

	public static class HardTokenDataExtensions
	{
		/// <summary>
		/// Inclusive at both ends. DateTime comparison ignores Kind, so both dates are in effect
		/// read as UTC.
		/// </summary>
		public static bool DateWindowValid(this HardTokenData hardToken)
		{
			var now = DateTime.UtcNow;
			return hardToken.StartDate <= now && now <= hardToken.ExpiryDate;
		}
	}
}
