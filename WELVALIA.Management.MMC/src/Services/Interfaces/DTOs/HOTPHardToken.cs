/*
 * Hard token whose type is fixed to HOTP when it is constructed.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class HOTPHardToken : HardToken
	{
		public HOTPHardToken()
			: base( )
		{
			this.HardTokenType = TokenTypes.HOTP;
		}
	}
}
