/*
 * Treats two hard tokens as equal when their serial numbers match, ignoring all other fields;
 * hashing throws on a null SerialNumber.
 */
using System.Collections.Generic;
using WELVALIA.Core.HardTokens;

namespace WELVALIA.Core.HardTokens
{
	class DistinctTokenComparer : IEqualityComparer<HardTokenData>
	{
		public bool Equals(HardTokenData x, HardTokenData y)
		{
			return x.SerialNumber == y.SerialNumber;
		}

		public int GetHashCode(HardTokenData obj)
		{
			return obj.SerialNumber.GetHashCode();
		}
	}
}
