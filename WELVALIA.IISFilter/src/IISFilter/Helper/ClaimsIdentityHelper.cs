/*
 * Reads claims through reflection from any identity that exposes a Claims property, turning each
 * into a ClaimsIdentityClaim of type and value strings. ExtractClaims validates the identity and
 * the collection eagerly, then returns a lazy iterator, so individual claims are only inspected
 * when the result is enumerated. Each enumeration walks the underlying collection again. FindClaim
 * searches such a sequence by type, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using WELVALIA.IISFilter.Identity;
using NLog;

namespace WELVALIA.IISFilter.Helper
{
	public static class ClaimsIdentityHelper
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static IEnumerable<ClaimsIdentityClaim> ExtractClaims(this IIdentity identity)
		{
			if (identity == null)
			{
				throw new InvalidOperationException("Identity is null");
			}

			// Any identity with a public property named Claims qualifies; without one, the call
			// throws instead of returning an empty sequence.
			var claimsProperty = identity.GetType().GetProperty("Claims");
			if (claimsProperty == null)
			{
				Logger.Trace("Current user identity not a valid ClaimsIdentity");
				throw new InvalidOperationException(string.Format("Unsupported identity type {0}", identity));
			}

			var claimCollection = claimsProperty.GetValue(identity, null) as IEnumerable;
			if (claimCollection == null)
			{
				Logger.Trace("Claim collection is null for identity type {0}", identity);
				throw new InvalidOperationException(string.Format("Claim collection is null for identity type {0}", identity));
			}

			return ExtractClaimsFromCollection(claimCollection);
		}

		private static IEnumerable<ClaimsIdentityClaim> ExtractClaimsFromCollection(IEnumerable claimCollection)
		{
			Logger.Trace("Extracting claims");
			foreach (object claim in claimCollection)
			{
				var claimType = claim.GetType();
				// Two claim shapes are accepted, one naming its type ClaimType and the other Type,
				// and ClaimType is tried first.
				var claimTypeProperty = claimType.GetProperty("ClaimType");
				if (claimTypeProperty == null)
				{
					Logger.Trace("ClaimType not found. Trying to find Type.");
					claimTypeProperty = claimType.GetProperty("Type");
					if (claimTypeProperty == null)
					{
						Logger.Error("Type not found. Skipping this claim.");
						continue;
					}
				}
				var associatedClaimType = claimTypeProperty.GetValue(claim, null) as string;

				var claimValueProperty = claimType.GetProperty("Value");
				if (claimValueProperty == null)
				{
					Logger.Error("Value property not found. Skipping this claim.");
					continue;
				}

				var associatedClaimValue = claimValueProperty.GetValue(claim, null) as string;
				Logger.Trace("Claim: {0} = {1}", associatedClaimType, associatedClaimValue);
				// A type or value that is null or not a string skips only that claim rather than
				// failing the whole sequence.
				if (associatedClaimType == null || associatedClaimValue == null)
				{
					Logger.Error("ClaimType/Type or Value is null. Skipping this claim.");
					continue;
				}

				yield return new ClaimsIdentityClaim(associatedClaimType, associatedClaimValue);
			}
		}

		public static ClaimsIdentityClaim FindClaim(this IEnumerable<ClaimsIdentityClaim> claims, string claimType)
		{
			// Returns the first match or null; a null claimType matches nothing.
			return claims.FirstOrDefault(c => c.ClaimType != null && c.ClaimType.Equals(claimType, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
