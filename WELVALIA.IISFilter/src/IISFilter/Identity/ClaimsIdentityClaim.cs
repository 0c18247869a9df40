/*
 * Read-only pair of claim type and claim value produced by reflection-based claim extraction.
 */
namespace WELVALIA.IISFilter.Identity
{
	public class ClaimsIdentityClaim
	{
		public readonly string ClaimType;
		public readonly string ClaimValue;

		public ClaimsIdentityClaim(string claimType, string claimValue)
		{
			this.ClaimType = claimType;
			this.ClaimValue = claimValue;
		}
	}
}
