/*
 * Pairs an AuthenticationMode value with a counter that may be null.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.DTOs
{
	public class AuthenticationModeAndCounter
	{
		public AuthenticationMode mode;
		public long? counter;
	}
}
